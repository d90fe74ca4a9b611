using System;
using UnityEngine;

/// <summary>
/// Receives the int animation events of a clip and hands them to whichever handler the owner set.
/// </summary>
public class AnimEventHandler : MonoBehaviour
{
	public Action<int> OnAnimEvtInt;

	public void AnimEvtInt(int param)
	{
		if (OnAnimEvtInt != null)
		{
			OnAnimEvtInt(param);
		}
	}
}

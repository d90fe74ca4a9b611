// Stand-in for SRDebugger's start-up component: adding it logs that the in-game debug panel is on.
using UnityEngine;

namespace SRDebugger
{
	public class SRDebuggerInit : MonoBehaviour
	{
		void Awake() => Debug.Log("[SRDebugger stand-in] debug panel initialised");
	}
}

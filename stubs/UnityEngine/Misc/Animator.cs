// Stand-in for Unity's Animator and AnimatorStateInfo: parameters are kept, the state is the one last played or triggered.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;
		public int shortNameHash => hash;
	}

	// No controller or clips exist: a trigger moves straight to the state of the trigger's name, so code
	// that waits for the state to change goes on.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		int stateHash = StringToHash("Idle");

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "")
					h = (h ^ c) * 16777619;
				return h;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { hash = stateHash };
		public void SetTrigger(string name) => stateHash = StringToHash(name);
		public void SetBool(string name, bool value) => parameters[name] = value;
		public void Play(string stateName, int layer, float normalizedTime) => stateHash = StringToHash(stateName);
		public void PlayInFixedTime(string stateName, int layer, float fixedTime) => stateHash = StringToHash(stateName);
	}
}

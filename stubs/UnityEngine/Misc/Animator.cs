// Stand-in for Unity's Animator, AnimatorStateInfo and AnimationEvent: parameters are kept, the state is the one last played or
// triggered, and a trigger's clip raises the events the host gave it on the frame clock.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;
		public int shortNameHash => hash;
	}

	// What a clip calls on its animator's object, and when.
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	// No controller or clips exist: a trigger moves straight to the state of the trigger's name, so code
	// that waits for the state to change goes on; that state's clip events (by the trigger's name, as the
	// host gives them for missing art) then call their method on every behaviour of this object once their time has passed.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		int stateHash = StringToHash("Idle");
		public readonly Dictionary<string, AnimationEvent[]> clipEvents = new Dictionary<string, AnimationEvent[]>();
		AnimationEvent[] playing;
		float stateTime;
		int nextEvent;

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
		public void SetTrigger(string name)
		{
			stateHash = StringToHash(name);
			clipEvents.TryGetValue(name, out playing);
			(stateTime, nextEvent) = (0, 0);
		}

		void Update()
		{
			stateTime += Time.deltaTime;
			while (playing != null && nextEvent < playing.Length && playing[nextEvent].time <= stateTime)
			{
				AnimationEvent e = playing[nextEvent++];
				foreach (Behaviour b in gameObject.GetComponents<Behaviour>())
					Engine.Send(b, e.functionName, e.intParameter);
			}
		}

		public void SetBool(string name, bool value) => parameters[name] = value;
		public void Play(string stateName, int layer, float normalizedTime) => stateHash = StringToHash(stateName);
		public void PlayInFixedTime(string stateName, int layer, float fixedTime) => stateHash = StringToHash(stateName);
	}
}

// Stand-in for Unity's Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObject_;
		public GameObject gameObject => gameObject_;
		public Transform transform => gameObject_?.transform;
		public override string name { get => gameObject_?.name; set => gameObject_.name = value; }
		public string tag { get => gameObject_.tag; set => gameObject_.tag = value; }
		/// <summary>
		/// Plain string comparison here; Unity raises an error for a tag not defined in the
		/// project.
		/// </summary>
		public bool CompareTag(string tag) => gameObject_.tag == tag;

		public Component GetComponent(Type type) => gameObject_.GetComponent(type);
		public T GetComponent<T>() => gameObject_.GetComponent<T>();
		public bool TryGetComponent<T>(out T component) => gameObject_.TryGetComponent(out component);
		public Component[] GetComponents(Type type) => gameObject_.GetComponents(type);
		public T[] GetComponents<T>() => gameObject_.GetComponents<T>();
		public Component GetComponentInChildren(Type t, bool includeInactive = false) => gameObject_.GetComponentInChildren(t, includeInactive);
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject_.GetComponentInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject_.GetComponentsInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject_.GetComponentsInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject_.GetComponentsInChildren<T>(false);
		public Component GetComponentInParent(Type t) => gameObject_.GetComponentInParent(t);
		public T GetComponentInParent<T>() => gameObject_.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		internal bool awoken, started, enableSent;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				if (gameObject_ != null && gameObject_.activeInHierarchy && awoken)
				{
					if (value) Engine.SendEnable(this);
					else Engine.SendDisable(this);
				}
			}
		}
		public bool isActiveAndEnabled => enabledFlag && gameObject_ != null && gameObject_.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
				return null;
			}
			return Coroutine.Start(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(Coroutine routine) => routine?.Stop();
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Coroutine.running.Where(c => c.owner == this && c.Root == routine).ToList())
				c.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Coroutine.running.Where(c => c.owner == this && c.methodName == methodName).ToList())
				c.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Coroutine.running.Where(c => c.owner == this).ToList())
				c.Stop();
		}

		// Invoke runs on scaled time, as in Unity.
		internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
		internal static readonly List<Invocation> invocations = new List<Invocation>();
		public void Invoke(string methodName, float time) => invocations.Add(new Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => invocations.Add(new Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		public void CancelInvoke() => invocations.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking() => invocations.Any(i => i.owner == this);
		public bool IsInvoking(string methodName) => invocations.Any(i => i.owner == this && i.method == methodName);

		internal static void RunInvokes()
		{
			foreach (Invocation i in invocations.Where(i => i.at <= Time.time).ToList())
			{
				if (!invocations.Contains(i))
					continue;
				if (i.owner.destroyed || i.repeat < 0)
					invocations.Remove(i);
				else
					i.at += Math.Max(i.repeat, 0.0001f);
				if (!i.owner.destroyed && (i.repeat < 0 || i.owner.isActiveAndEnabled))
					Engine.Send(i.owner, i.method, null);
			}
		}
	}
}

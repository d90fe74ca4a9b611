// Stand-in for Unity's GameObject: components, activity, tags, layers, scenes, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Holds an ordered component list whose first entry is the transform, and works out activity
	/// from its own flag, the parent chain and whether it is destroyed or an asset; changes of
	/// activity go to Engine, which sends the lifecycle messages. Unlike Unity, on a placeholder
	/// object GetComponent and GetComponentInChildren add a missing concrete component instead of
	/// giving null, while TryGetComponent and GetComponents never add one.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		// A placeholder stands for an object a missing scene/prefab would have held (see Placeholders).
		internal bool isPlaceholder;
		// A blank child made for a placeholder's field or path: a part of the same missing scene object or prefab.
		internal bool isWired;
		// A prefab asset (Resources): not in any scene, never active.
		internal bool isAsset;
		internal int sceneHandle;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, false, false) { }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}
		internal GameObject(string name, bool rect, bool placeholder, bool asset)
		{
			this.name = name;
			isPlaceholder = placeholder;
			isAsset = asset;
			sceneHandle = SceneManagement.SceneManager.activeHandle;
			var t = rect ? new RectTransform() : new Transform();
			t.gameObject_ = this;
			components.Add(t);
			Engine.gameObjects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, where Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string tag) => this.tag == tag;
		public SceneManagement.Scene scene => SceneManagement.SceneManager.SceneOf(transform.root.gameObject.sceneHandle);

		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => !destroyed && !isAsset && activeSelfFlag && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was != activeInHierarchy)
				Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) && !(transform is RectTransform) ? ((RectTransform)Activator.CreateInstance(type, true)).Replace(transform) : null;
			foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
				foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && GetComponentNoAdd(req) == null)
						AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			Serialization.InitDefaults(type, c);
			c.gameObject_ = this;
			components.Add(c);
			if (isPlaceholder)
			{
				Placeholders.Fill(c);
				Engine.PlaceholderFilled?.Invoke(c);
			}
			if (c is Behaviour b)
			{
				Engine.behaviours.Add(b);
				if (activeInHierarchy)
					Engine.Awaken(b);
			}
			return c;
		}

		internal Component GetComponentNoAdd(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		// On a placeholder, a component the missing prefab would have carried is added when asked for.
		internal Component AddIfPlaceholder(Type type) =>
			isPlaceholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface ? AddComponent(type) : null;

		public Component GetComponent(Type type) => GetComponentNoAdd(type) ?? AddIfPlaceholder(type);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public bool TryGetComponent<T>(out T component) { component = (T)(object)GetComponentNoAdd(typeof(T)); return component != null; }
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

		public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
			transform.SelfAndDescendants(includeInactive).Select(t => t.gameObject.GetComponentNoAdd(type)).FirstOrDefault(c => c != null)
			?? (GetComponentNoAdd(type) == null ? AddIfPlaceholder(type) : null);
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			transform.SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponentNoAdd(type) is Component c)
					return c;
			return null;
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));


		// Active objects only; a path with '/' walks down from an object of the first name ('/' first: a root).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/', 2);
			foreach (GameObject g in Engine.gameObjects.ToList())
			{
				if (!g.activeInHierarchy || g.name != parts[0] || (name.StartsWith("/") && g.transform.parent != null))
					continue;
				Transform found = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}
	}
}

// Stand-in for Unity's Object: fake null after Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Gives each object a fresh id and makes destroyed objects equal null; destruction, cloning
	/// and lookup go to Engine and Cloner.
	/// </summary>
	public class Object
	{
		static int nextId;
		internal int instanceId = ++nextId;
		internal bool destroyed;
		string m_Name = "";

		public virtual string name { get => m_Name; set => m_Name = value; }
		public HideFlags hideFlags { get; set; }

		// Unity's "fake null": a destroyed object equals null.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);
		public override int GetHashCode() => instanceId;
		internal Object Copy()
		{
			var o = (Object)MemberwiseClone();
			o.instanceId = ++nextId;
			return o;
		}
		public override string ToString() => $"{name} ({GetType().FullName})";

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// The flag is ignored, so assets are destroyed too; Unity refuses unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Moves a child's root too, where Unity accepts only root objects and warns otherwise.
			if (go != null)
				go.transform.root.gameObject.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
		}

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, (position, rotation));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Components of active objects in the loaded scenes, in creation order.
		static IEnumerable<Component> ActiveComponents(Type type) =>
			Engine.gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
		public static Object FindObjectOfType(Type type) => ActiveComponents(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type) => ActiveComponents(type).ToArray();
		public static T[] FindObjectsOfType<T>() where T : Object => ActiveComponents(typeof(T)).Cast<T>().ToArray();
	}
}

// Stand-in for Unity's serialization: which fields the inspector holds, Instantiate's deep copy, and placeholder filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject) };

		internal static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

		// Serialized fields: public or [SerializeField], not static, not readonly, not [NonSerialized].
		// The engine's own stand-in types keep their state in plain fields, so all of theirs are copied.
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsEngineType(t) ? !typeof(Delegate).IsAssignableFrom(f.FieldType)
						: !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		internal static bool IsSerializableClass(Type t) =>
			t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
			&& (IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));

		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// As the engine's serializer does for a new component: a serialized field of a [Serializable] class of the game is
		// never null, but an instance with its own defaults (and theirs, a few levels down).
		internal static void InitDefaults(Type type, object target, int depth = 0)
		{
			if (IsEngineType(type) || depth > 3)
				return;
			foreach (FieldInfo f in Fields(type))
				if (!IsEngineType(f.FieldType) && IsSerializableClass(f.FieldType) && f.FieldType != type)
				{
					object v = f.GetValue(target);
					if (v == null)
						f.SetValue(target, v = New(f.FieldType));
					InitDefaults(f.FieldType, v, depth + 1);
				}
		}

		// ---- Instantiate: deep copy of serialized values, references inside the original re-pointed at their clones ----
		internal static void CopyFields(Type type, object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(type))
				if (TryCopy(f.FieldType, f.GetValue(from), map, depth, out object v))
					f.SetValue(to, v);
		}

		static bool TryCopy(Type type, object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// A null field stays null on the clone here, while Unity's serializer has no null for
			// a [Serializable] class of the game, so in Unity the clone gets a new instance with
			// its own defaults.
			if (v == null)
				return true;
			if (v is Delegate || typeof(Delegate).IsAssignableFrom(type))
				return false;
			if (v is Object o)
			{
				result = map.TryGetValue(o, out Object clone) ? clone : o;
				return true;
			}
			Type vt = v.GetType();
			// A struct is taken as it stands, so reference fields inside a [Serializable] struct,
			// such as a List, stay shared with the original, and Object references in it are not
			// re-pointed at clones; Unity serializes the struct's fields, so there the clone gets
			// its own copies.
			if (vt.IsValueType || v is string)
				return true;
			if (depth > 8)
				return false;
			if (v is Array a)
			{
				Type e = vt.GetElementType();
				Array copy = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
					if (TryCopy(e, a.GetValue(i), map, depth + 1, out object item))
						copy.SetValue(item, i);
				result = copy;
				return !typeof(Delegate).IsAssignableFrom(e);
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = vt.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(vt);
				foreach (object x in (IList)v)
					copy.Add(TryCopy(e, x, map, depth + 1, out object item) ? item : null);
				result = copy;
				return !typeof(Delegate).IsAssignableFrom(e);
			}
			if (!IsSerializableClass(vt))
				return false;
			result = New(vt);
			CopyFields(vt, v, result, map, depth + 1);
			return true;
		}
	}

	// What the inspector would have wired on a placeholder: blank children, blank assets, empty strings, new instances.
	// Nested components are filled up to MaxDepth deep; a field of a type being filled, or carried by an ancestor within the same
	// missing object, stays null.
	internal static class Placeholders
	{
		const int MaxDepth = 6, Entries = 8;
		static readonly List<Type> filling = new List<Type>();

		internal static void Fill(Component c)
		{
			Type type = c.GetType();
			if (Serialization.IsEngineType(type) || filling.Count >= MaxDepth)
				return;
			filling.Add(type);
			try
			{
				FillFields(type, c, c.gameObject, 0);
			}
			finally
			{
				filling.RemoveAt(filling.Count - 1);
			}
		}

		// A plain [Serializable] object's fields, as the inspector would have wired them on owner.
		internal static void FillObject(object target, GameObject owner) => FillFields(target.GetType(), target, owner, 0);

		static void FillFields(Type type, object target, GameObject owner, int depth)
		{
			foreach (FieldInfo f in Serialization.Fields(type))
			{
				if (f.IsDefined(typeof(HideInInspector)))
					continue;
				object old = f.GetValue(target);
				object v = Make(f.FieldType, f.Name, old, owner, depth);
				if (!ReferenceEquals(v, old))
					f.SetValue(target, v);
			}
		}

		static bool IsPlaceable(Type t) =>
			t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t)
			|| t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Font);

		static object Make(Type t, string name, object current, GameObject owner, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
				return current is Object o && o ? current : MakeObject(t, name, owner);
			if (t == typeof(string))
				return current ?? "";
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				var a = (Array)current;
				if (!IsPlaceable(e))
					return a ?? Array.CreateInstance(e, 0);
				if (a == null || a.Length == 0)
					a = Array.CreateInstance(e, Entries);
				for (int i = 0; i < a.Length; i++)
					a.SetValue(Make(e, $"{name}[{i}]", a.GetValue(i), owner, depth), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				var list = (IList)(current ?? Activator.CreateInstance(t));
				if (IsPlaceable(e))
				{
					if (list.Count == 0)
						for (int i = 0; i < Entries; i++)
							list.Add(null);
					for (int i = 0; i < list.Count; i++)
						list[i] = Make(e, $"{name}[{i}]", list[i], owner, depth);
				}
				return list;
			}
			if (Serialization.IsSerializableClass(t) && depth < MaxDepth)
			{
				object v = current ?? Serialization.New(t);
				if (!Serialization.IsEngineType(t))
					FillFields(t, v, owner, depth + 1);
				return v;
			}
			return current;
		}

		// Ancestors within the same missing object: a prefab's fields cannot point at the scene it is put in.
		static bool InParents(Transform tr, Type t) => tr != null && (tr.gameObject.GetComponentNoAdd(t) != null || tr.gameObject.isWired && InParents(tr.parent, t));

		static bool IsSingleton(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.IsGenericType && t.Name == "Singleton`1")
					return true;
			return false;
		}

		static Object MakeObject(Type t, string name, GameObject owner)
		{
			if (t == typeof(Sprite))
				return Sprite.Of(new Texture2D(2, 2) { name = name });
			if (typeof(Texture).IsAssignableFrom(t))
				return new Texture2D(2, 2) { name = name };
			if (t == typeof(AudioClip))
				return new AudioClip { name = name };
			if (t == typeof(Material))
				return new Material { name = name };
			if (t == typeof(Font))
				return new Font { name = name };
			// A component the filled one requires ([RequireComponent]) is on the same object: the inspector pointed the field at it.
			if (filling.Count > 0 && filling[^1].GetCustomAttributes<RequireComponent>(true).Any(r => r.m_Type0 == t || r.m_Type1 == t || r.m_Type2 == t))
				return owner.GetComponentNoAdd(t);
			if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || filling.Contains(t) || filling.Count >= MaxDepth
				|| !typeof(Transform).IsAssignableFrom(t) && InParents(owner.transform, t)))
				return null;
			// The inspector pointed a field of a scene singleton's type at the one in the scene.
			if (IsSingleton(t) && Engine.gameObjects.FirstOrDefault(g => !g.destroyed && !g.isAsset && g.GetComponentNoAdd(t) != null) is GameObject found)
				return found.GetComponentNoAdd(t);
			var child = new GameObject(name, true, true, owner.isAsset) { isWired = true };
			child.transform.SetParent(owner.transform, false);
			if (t == typeof(GameObject))
				return child;
			return child.GetComponent(t);
		}
	}

	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? pose)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.Copy();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, parent, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
			{
				Serialization.CopyFields(pair.Key.GetType(), pair.Key, pair.Value, map, 0);
				if (pair.Key is Behaviour b)
					((Behaviour)pair.Value).enabled = b.enabled;
			}
			if (pose.HasValue)
			{
				root.transform.position = pose.Value.position;
				root.transform.rotation = pose.Value.rotation;
			}
			else if (worldSpace && parent != null)
			{
				root.transform.position = source.transform.position;
				root.transform.rotation = source.transform.rotation;
			}
			if (root.activeInHierarchy)
				Engine.ActiveChanged(root, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform, src.isPlaceholder, false)
			{
				activeSelfFlag = src.activeSelfFlag, isWired = src.isWired, tag = src.tag, layer = src.layer, hideFlags = src.hideFlags
			};
			map[src] = go;
			Transform s = src.transform, t = go.transform;
			map[s] = t;
			t.localPositionV = s.localPositionV;
			t.localRotationQ = s.localRotationQ;
			t.localScaleV = s.localScaleV;
			if (s is RectTransform sr && t is RectTransform tr)
			{
				tr.anchorMin = sr.anchorMin;
				tr.anchorMax = sr.anchorMax;
				tr.pivot = sr.pivot;
				tr.sizeDelta = sr.sizeDelta;
			}
			if (parent != null)
			{
				t.parentT = parent;
				parent.children.Add(t);
			}
			foreach (Component c in src.components.Skip(1).Where(c => !c.destroyed))
			{
				var n = (Component)Serialization.New(c.GetType());
				n.gameObject_ = go;
				go.components.Add(n);
				map[c] = n;
				if (n is Behaviour b)
					Engine.behaviours.Add(b);
			}
			foreach (Transform child in s.children)
				CloneTree(child.gameObject, t, map);
			return go;
		}
	}
}

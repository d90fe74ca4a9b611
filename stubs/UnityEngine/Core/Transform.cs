// Stand-in for Unity's Transform and RectTransform: hierarchy, local/world placement, siblings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionV;
		internal Quaternion localRotationQ = Quaternion.identity;
		internal Vector3 localScaleV = Vector3.one;

		protected internal Transform() { }

		public Transform parent { get => parentT; set => SetParent(value); }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}
		internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !gameObject_.activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform c in children.ToList())
				foreach (Transform d in c.SelfAndDescendants(includeInactive))
					yield return d;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT))
				return;
			for (Transform t = p; t != null; t = t.parentT)
				if (t == this)
					return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject_.activeInHierarchy;
			gameObject_.sceneHandle = root.gameObject_.sceneHandle;
			parentT?.children.Remove(this);
			if (!(p is null))
			{
				p.children.Add(this);
				foreach (Transform t in SelfAndDescendants(true))
					t.gameObject_.isAsset = p.gameObject_.isAsset;
			}
			parentT = p;
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScaleV = p is null ? scale : Div(scale, p.lossyScale);
			}
			if (wasActive != gameObject_.activeInHierarchy)
				Engine.ActiveChanged(gameObject_, !wasActive);
		}

		// On a placeholder, a child the missing prefab would have carried is made when asked for: blank, named as asked.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform child = t.children.FirstOrDefault(c => c.gameObject_.name == part);
				if (child is null && t.gameObject_.isPlaceholder && !t.gameObject_.destroyed)
					(child = new GameObject(part, true, true, t.gameObject_.isAsset) { isWired = true }.transform).SetParent(t, false);
				if (child is null)
					return null;
				t = child;
			}
			return t;
		}

		public int GetSiblingIndex() => parentT is null ? Engine.Roots().IndexOf(gameObject_) : parentT.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub, while Unity reorders root objects within
			// their scene.
			if (parentT is null)
				return;
			parentT.children.Remove(this);
			parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Vector3 localPosition { get => localPositionV; set => localPositionV = value; }
		public Quaternion localRotation { get => localRotationQ; set => localRotationQ = value; }
		public Vector3 localScale { get => localScaleV; set => localScaleV = value; }
		public Vector3 position
		{
			get => parentT is null ? localPositionV : parentT.TransformPoint(localPositionV);
			set => localPositionV = parentT is null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT is null ? localRotationQ : parentT.rotation * localRotationQ;
			set => localRotationQ = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 lossyScale => parentT is null ? localScaleV : Vector3.Scale(parentT.lossyScale, localScaleV);

		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPositionV + localRotationQ * Vector3.Scale(localScaleV, p);
			return parentT is null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parentT is null ? p : parentT.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(localRotationQ) * (v - localPositionV), localScaleV);
		}

		public void Rotate(Vector3 eulers) => localRotationQ = localRotationQ * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
	}

	// Layout is not computed: anchored placement is kept as plain values over the local position.
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
		/// <summary>
		/// The size comes from sizeDelta alone in this stub; Unity adds the parent's size times
		/// (anchorMax - anchorMin), so the two agree only when the anchors meet at one point.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}

		// AddComponent<RectTransform>() on a plain object: this takes the old Transform's place.
		internal RectTransform Replace(Transform old)
		{
			GameObject go = old.gameObject;
			gameObject_ = go;
			go.components[0] = this;
			parentT = old.parentT;
			if (parentT != null)
				parentT.children[parentT.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform c in children)
				c.parentT = this;
			localPositionV = old.localPositionV;
			localRotationQ = old.localRotationQ;
			localScaleV = old.localScaleV;
			old.destroyed = true;
			return this;
		}
	}
}

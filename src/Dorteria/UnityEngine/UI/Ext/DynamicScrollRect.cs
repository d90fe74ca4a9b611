using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dorteria.UnityEngine.UI.Ext
{
	/// <summary>
	/// A scroll list of totalCount items shown with a few pooled objects. The content is sized for
	/// all the items; as it moves, objects that leave the pooled window are moved to the indexes that
	/// come into it, and the owner fills them (GetReplaceObject). Items run left to right; the
	/// vertical lists change Direction.
	/// </summary>
	public class DynamicScrollRect : ScrollRect
	{
		private IEventDynamicScrollRect owner;
		private List<GameObject> listObjects = new List<GameObject>();
		private List<int> listIndexes = new List<int>();
		private int firstIndex;
		private int totalCount;
		private float itemSize;
		private float spacing;
		private int lineCount = 1;
		private float paddingStart;
		private float paddingSide;

		// From the first item towards the last, in content coordinates.
		protected virtual Vector2 Direction
		{
			get { return new Vector2(1f, 0f); }
		}

		/// <summary>
		/// objects are children of content; object i shows index firstObjectIndex + i. The window is
		/// moved to take in startIndex if it does not. lineCount items share a line; paddingStart and
		/// paddingEnd lie before and after the items along the list, paddingSide beside them. With
		/// refreshObjects the owner fills each object for its index again.
		/// </summary>
		public void Init(IEventDynamicScrollRect owner, int startIndex, List<GameObject> objects, int firstObjectIndex, int totalCount,
			float itemSize, float spacing, int lineCount, float paddingStart, float paddingSide, float paddingEnd, bool refreshObjects = true)
		{
			this.owner = owner;
			this.totalCount = totalCount;
			this.itemSize = itemSize;
			this.spacing = spacing;
			this.lineCount = Mathf.Max(1, lineCount);
			this.paddingStart = paddingStart;
			this.paddingSide = paddingSide;
			listObjects = new List<GameObject>(objects);
			listIndexes.Clear();
			firstIndex = firstObjectIndex;

			int lines = (totalCount + this.lineCount - 1) / this.lineCount;
			float length = paddingStart + Mathf.Max(0f, lines * (itemSize + spacing) - spacing) + paddingEnd;
			Vector2 size = content.sizeDelta;
			if (Direction.x != 0f)
			{
				size.x = length;
			}
			else
			{
				size.y = length;
			}
			content.sizeDelta = size;

			for (int i = 0; i < listObjects.Count; i++)
			{
				listIndexes.Add(firstObjectIndex + i);
				if (refreshObjects)
				{
					Refill(i);
				}
				else
				{
					Place(listObjects[i], listIndexes[i]);
				}
			}

			if (startIndex < firstIndex || startIndex >= firstIndex + listObjects.Count)
			{
				ShowFrom(startIndex);
			}
		}

		/// <summary>
		/// Destroys the item objects given to Init; the list is then empty until the next Init.
		/// </summary>
		public void RemoveAllListObjects()
		{
			for (int i = 0; i < listObjects.Count; i++)
			{
				if (listObjects[i] != null)
				{
					Destroy(listObjects[i]);
				}
			}
			listObjects.Clear();
			listIndexes.Clear();
			totalCount = 0;
		}

		private void LateUpdate()
		{
			float step = itemSize + spacing;
			if (owner == null || listObjects.Count == 0 || step <= 0f)
			{
				return;
			}
			// How far the content has moved along the list, from its start.
			Vector2 position = content.anchoredPosition;
			float offset = -(position.x * Direction.x + position.y * Direction.y);
			int topIndex = Mathf.FloorToInt((offset - paddingStart) / step) * lineCount;
			// The window keeps one line before the first line in view.
			ShowFrom(topIndex - lineCount);
		}

		/// <summary>
		/// Moves the pooled window to start at index (kept inside the list); only objects whose index
		/// left the window are refilled.
		/// </summary>
		private void ShowFrom(int index)
		{
			int first = Mathf.Clamp(index, 0, Mathf.Max(0, totalCount - listObjects.Count));
			if (first == firstIndex)
			{
				return;
			}
			firstIndex = first;
			int last = first + listObjects.Count;
			int next = first;
			for (int i = 0; i < listObjects.Count; i++)
			{
				if (listIndexes[i] >= first && listIndexes[i] < last)
				{
					continue;
				}
				while (next < last && listIndexes.Contains(next))
				{
					next++;
				}
				if (next >= Mathf.Min(last, totalCount))
				{
					break;
				}
				listIndexes[i] = next;
				Refill(i);
			}
		}

		private void Refill(int i)
		{
			GameObject replaced = owner.GetReplaceObject(listObjects[i], listIndexes[i]);
			if (replaced != null)
			{
				listObjects[i] = replaced;
			}
			Place(listObjects[i], listIndexes[i]);
		}

		private void Place(GameObject item, int index)
		{
			float step = itemSize + spacing;
			Vector2 across = new Vector2(Mathf.Abs(Direction.y), -Mathf.Abs(Direction.x));
			Vector2 position = Direction * (paddingStart + (index / lineCount) * step) + across * (paddingSide + (index % lineCount) * step);
			RectTransform rect = item.transform as RectTransform;
			if (rect != null)
			{
				rect.anchoredPosition = position;
			}
			else
			{
				item.transform.localPosition = position;
			}
		}
	}
}

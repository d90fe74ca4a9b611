/*
 * Applies a sorting layer and order to each descendant's Canvas, SpriteRenderer, MeshRenderer and
 * particle renderer, walking the hierarchy recursively when Apply is called. In assign mode each
 * component gets orderInLayer; in add mode addOrderValue is added to its current order. The root
 * object's own components are left unchanged. SortingLayer should be set first, because each
 * component receives _sortingLayer exactly as it is.
 */
using UnityEngine;

public class PCSortingGroup : MonoBehaviour {

	[HideInInspector]
	public int SortingLayerIndex;
	[SerializeField]
	private int orderInLayer=0;
	[SerializeField]
	private int addOrderValue=0;
	[HideInInspector]
	public bool addOperator = false;	// True 면 +, false 면 대입

	private string _sortingLayer;
	public string SortingLayer 
	{
		get { return _sortingLayer; }
		set { _sortingLayer = value; }
	}

	public void Apply () {

		FindChild (this.transform);
	}

	/// <summary>
	/// Depth-first: each child is updated, then its own children, down to every level.
	/// </summary>
	void FindChild(Transform transform)
	{
		int Count = transform.childCount;

		for (int j = 0; j < Count; j++) 
		{
			Transform uiPic = transform.GetChild(j);
			ChangeCanvas(uiPic.transform);
			ChangeSpriteRenderer(uiPic.transform);
			ChangeMeshRenderer(uiPic.transform);
			ChangeParticle(uiPic.transform);
			FindChild(uiPic.transform);
		}
	}

	void ChangeCanvas(Transform tr)
	{
		Canvas childObject = tr.GetComponent<Canvas>();
		if( childObject != null )
		{
			childObject.sortingLayerName = _sortingLayer;
			// Add mode compounds: calling Apply twice with addOrderValue 2 turns an order of 5
			// into 9.
			if( addOperator )
				childObject.sortingOrder = childObject.sortingOrder + addOrderValue;
			else
				childObject.sortingOrder  = orderInLayer;
		}
	}


	void ChangeSpriteRenderer(Transform tr)
	{
		SpriteRenderer childObject = tr.GetComponent<SpriteRenderer>();
		if( childObject != null )
		{
			childObject.sortingLayerName = _sortingLayer;
			if( addOperator )
				childObject.sortingOrder = childObject.sortingOrder + addOrderValue;
			else
				childObject.sortingOrder  = orderInLayer;
		}
	}

	void ChangeMeshRenderer(Transform tr)
	{
		MeshRenderer childObject = tr.GetComponent<MeshRenderer>();
		if( childObject != null )
		{
			childObject.sortingLayerName = _sortingLayer;
			if( addOperator )
				childObject.sortingOrder = childObject.sortingOrder + addOrderValue;
			else
				childObject.sortingOrder  = orderInLayer;
		}
	}

	void ChangeParticle(Transform tr)
	{
		ParticleSystem childObject = tr.GetComponent<ParticleSystem>();
		if( childObject != null )
		{
			// The particle system's renderer is cast to ParticleSystemRenderer, and the null check
			// skips it if the cast fails.
			ParticleSystemRenderer pr = childObject.GetComponent<Renderer>() as ParticleSystemRenderer;
			if( pr != null )
			{
				pr.sortingLayerName = _sortingLayer;
				if( addOperator )
					pr.sortingOrder = pr.sortingOrder + addOrderValue;
				else
					pr.sortingOrder  = orderInLayer;
			}
		}
	}
}

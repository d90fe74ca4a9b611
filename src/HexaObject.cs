using DG.Tweening;
using UnityEngine;

/// <summary>
/// A block on the board: its idle, falling and ready renderers, the hint dance and the tutorial
/// highlight. Its name tells what it is, e.g. "Block 2,3 Red Stripe1".
/// </summary>
public class HexaObject : MonoBehaviour
{
	public GameObject IdleObj;
	public GameObject objImg;
	public GameObject readyObjImg;

	static readonly string[] colorNames = { "", "Red", "Orange", "Yellow", "Green", "Blue", "Purple", "Pink" };
	const int TutorialOrder = 100;

	public HexaObjectAttribute hexaObjectAttribute { get; private set; }

	void Awake()
	{
		hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
	}

	/// <summary>
	/// Puts the sprites and the name in line with the attribute.
	/// </summary>
	public void Refresh()
	{
		HexaObjectAttribute a = hexaObjectAttribute;
		if (a.isRandomBox)
		{
			GetComponent<RandomBox_Block>().SetColor(a.colorType);
		}
		else if (a.isSpecial && a.blockType != HexaObjectDefine.BlockType.HeartBlock)
		{
			// The special sprite table has no HeartBlock run.
			GetComponent<SpecialBlockSelector>().SetTypeAndColor(a.blockType, a.colorType);
		}
		else if (a.isRemoveAble)
		{
			GetComponent<NormalBlockSelector>().SetColor(a.colorType);
		}

		string text = "Block " + a.x + "," + a.y;
		if (a.isRemoveAble)
		{
			text += " " + colorNames[(int)a.colorType];
		}
		if (a.isRandomBox)
		{
			text += " RandomBox";
		}
		else if (a.isSpecial)
		{
			text += " " + a.blockType;
		}
		if (a.obstacleType != 0)
		{
			text += " " + a.obstacleType + a.obstacleLayer;
		}
		gameObject.name = text;
	}

	/// <summary>
	/// Moves the block to its cell, sliding there when tween is set.
	/// </summary>
	public void SetPosition(bool tween)
	{
		Vector3 pos = ObjectUtils.Instance.GetPosition(hexaObjectAttribute.x, hexaObjectAttribute.y);
		transform.DOKill();
		if (tween)
		{
			transform.DOLocalMove(pos, 0.2f);
		}
		else
		{
			transform.localPosition = pos;
		}
	}

	public void ShowHintMotion()
	{
		IdleObj.transform.DOKill();
		IdleObj.transform.localScale = Vector3.one;
		IdleObj.transform.DOScale(1.15f, 0.4f).SetLoops(-1, LoopType.Yoyo);
	}

	public void StopHintMotion()
	{
		IdleObj.transform.DOKill();
		IdleObj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Lifts the block above the tutorial blocker.
	/// </summary>
	public void SetTutorialBlock()
	{
		IdleObj.GetComponent<SpriteRenderer>().sortingOrder = TutorialOrder;
	}

	public void SetTutorialBlockInit()
	{
		IdleObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deals the colours of the board's plain blocks out anew when no move is left, so that a move
/// exists and nothing matches yet.
/// </summary>
public class ShuffleManager : Singleton<ShuffleManager>
{
	protected ShuffleManager() { }

	public void InitShuffle()
	{
		List<HexaObject> blocks = new List<HexaObject>();
		List<HexaObjectDefine.ColorType> colors = new List<HexaObjectDefine.ColorType>();
		foreach (HexaObject block in Singleton<GlobalDataManager>.Instance.BlockDataList.Values)
		{
			HexaObjectAttribute a = block.hexaObjectAttribute;
			if (a.isShufflable && a.isRemoveAble && !a.isSpecial && !a.isRandomBox && a.obstacleType == 0)
			{
				blocks.Add(block);
				colors.Add(a.colorType);
			}
		}

		for (int tries = 0; tries < 100; tries++)
		{
			for (int i = colors.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				HexaObjectDefine.ColorType swap = colors[i];
				colors[i] = colors[j];
				colors[j] = swap;
			}
			// After many tries colours are drawn afresh from the drop table.
			for (int i = 0; i < blocks.Count; i++)
			{
				blocks[i].hexaObjectAttribute.colorType = tries < 50 ? colors[i] : Singleton<CreateManager>.Instance.RandomDrop(blocks[i].hexaObjectAttribute.x).colorType;
			}
			if (!blocks.Exists(b => Singleton<MatchManager>.Instance.HasMatchAt(b.hexaObjectAttribute.x, b.hexaObjectAttribute.y)) && Singleton<HintManager>.Instance.FindHint() != null)
			{
				break;
			}
		}

		foreach (HexaObject block in blocks)
		{
			block.Refresh();
		}
		GameGlobalData.NUMBER_OF_SHUFFLES++;
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Reply of get_costume_info: the spec of every costume, the player's cards, and the seconds left
/// before the worn costume's item can be claimed again. Costume 30 is the basic one, worn when no
/// other is.
/// </summary>
[Serializable]
public class CostumeInfo
{
	public List<CostuemSpec> specCostume = new List<CostuemSpec>();
	public List<MyCostuemInfo> myCostumeList = new List<MyCostuemInfo>();
	public int chargeRemainTime;

	/// <summary>
	/// Null when no costume is worn.
	/// </summary>
	public MyCostuemInfo GetWearingCostumeInfo()
	{
		return myCostumeList.Find(x => x.is_wear != 0);
	}

	public int GetCurrentCostumeIID()
	{
		MyCostuemInfo wearing = GetWearingCostumeInfo();
		return wearing != null ? wearing.iid : 30;
	}

	public string GetGradeString(int iid)
	{
		CostuemSpec spec = specCostume.Find(x => x.iid == iid);
		return spec != null ? spec.card_grade : "B";
	}

	/// <summary>
	/// Item id the costume's claim gives, 0 if the costume has no spec.
	/// </summary>
	public int GetItemInfo(int iid)
	{
		CostuemSpec spec = specCostume.Find(x => x.iid == iid);
		return spec != null ? spec.reward_1 : 0;
	}

	public int GetItemCountInfo(int iid)
	{
		CostuemSpec spec = specCostume.Find(x => x.iid == iid);
		return spec != null ? spec.reward_1_num : 0;
	}

	public void ClaimTimerUpdate(int remainTime)
	{
		chargeRemainTime = remainTime;
	}

	/// <summary>
	/// Marks iid as the only worn costume.
	/// </summary>
	public void WearingInfoUpdate(int iid)
	{
		foreach (MyCostuemInfo info in myCostumeList)
		{
			info.is_wear = (info.iid == iid) ? 1 : 0;
		}
	}
}

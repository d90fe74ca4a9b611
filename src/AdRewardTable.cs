using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weighted booster table built from an AdRewardTable_Json; each id is drawn with the chance
/// rate / sum of rates.
/// </summary>
public class AdRewardTable
{
	private List<int> listID = new List<int>();
	private List<int> listRate = new List<int>();

	/// <summary>
	/// Replaces the table. Pairs whose id or rate is not a number, or whose rate is 0 or less, are
	/// left out.
	/// </summary>
	public void Initialize(AdRewardTable_Json json)
	{
		listID.Clear();
		listRate.Clear();

		string[] ids = (json.reward_ids ?? string.Empty).Split(',');
		string[] rates = (json.reward_rates ?? string.Empty).Split(',');
		for (int i = 0; i < ids.Length && i < rates.Length; i++)
		{
			int id, rate;
			if (int.TryParse(ids[i], out id) && int.TryParse(rates[i], out rate) && rate > 0)
			{
				listID.Add(id);
				listRate.Add(rate);
			}
		}
	}

	public int RewardTableCount()
	{
		return listID.Count;
	}

	/// <summary>
	/// Returns -1 when the table is empty.
	/// </summary>
	public int GetRandomBooster()
	{
		int total = 0;
		foreach (int rate in listRate)
		{
			total += rate;
		}

		int pick = Random.Range(0, total);
		for (int i = 0; i < listID.Count; i++)
		{
			if (pick < listRate[i])
			{
				return listID[i];
			}
			pick -= listRate[i];
		}
		return -1;
	}
}

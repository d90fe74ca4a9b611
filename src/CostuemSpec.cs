using System;

/// <summary>
/// One costume of get_costume_info: require_card cards unlock it, card_grade is a letter ("B", "S"
/// ...), reward_1/reward_1_num is the item a claim gives.
/// </summary>
[Serializable]
public class CostuemSpec
{
	public int iid;
	public int require_card;
	public string card_grade;
	public int reward_1;
	public int reward_1_num;
}

using System;

/// <summary>
/// Reply of set_claim_costume.
/// </summary>
[Serializable]
public class ClaimCostumeResult
{
	public bool success;
	public string history_claim;
	public int chargeRemainTime;
	public CostumeReward reward;
}

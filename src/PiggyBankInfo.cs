/*
 * Holds one piggy bank's coin figures. A new instance starts with PiggyBankManager's invalid id
 * and all coin counts at zero.
 */
using UnityEngine;

[System.Serializable]
public class PiggyBankInfo
{
	public int id;
	public int earnCoin;
	public int maxCoin;
	public int savedCoin;

	public PiggyBankInfo() 
	{
		id = PiggyBankManager.PIGGY_BANK_INVALID_ID;
		maxCoin = 0;
		earnCoin = 0;
		savedCoin = 0;
	}

	public void Log()
	{
		Debug.LogFormat("[PiggyBankInfo] ID : {0}  earn : {1} Max : {2} Saved : {3}", id, earnCoin, maxCoin, savedCoin);
	}
}

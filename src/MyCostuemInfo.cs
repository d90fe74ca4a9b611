using System;

/// <summary>
/// A costume the player holds cards of; is_wear is 1 for the worn one.
/// </summary>
[Serializable]
public class MyCostuemInfo
{
	public int iid;
	public int item_cnt;
	public int is_wear;
}

using System;

/// <summary>
/// Event-sale exposure from game init: seconds left and the player group ("a".."h").
/// </summary>
[Serializable]
public class EventSaleExposeInfo
{
	public int pack_remain_time;
	public string group;
}

using System;

/// <summary>
/// An event-sale package already bought (pay_id = package pid).
/// </summary>
[Serializable]
public class EventSalePurchasedInfo
{
	public int pay_id;
}

using System;
using System.Collections.Generic;

/// <summary>
/// The sorting order of each draw-order key, and the subscribers told when one changes.
/// </summary>
public class OrderInLayerManager : Singleton<OrderInLayerManager>
{
	protected OrderInLayerManager() { }

	public List<OrderKVP> orders = new List<OrderKVP>();

	private event Action<OrderKVP> onOrderChanged;

	/// <summary>
	/// An unknown key has order 0.
	/// </summary>
	public int GetOrderInLayer(string key)
	{
		OrderKVP kvp = orders.Find(x => x.key == key);
		return kvp != null ? kvp.order : 0;
	}

	public void SubscribeOrderChanged(Action<OrderKVP> callback)
	{
		onOrderChanged += callback;
	}

	public void UnsubscribeOrderChanged(Action<OrderKVP> callback)
	{
		onOrderChanged -= callback;
	}
}

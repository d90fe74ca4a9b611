using System;

/// <summary>
/// A draw-order key and its sorting order.
/// </summary>
[Serializable]
public class OrderKVP
{
	public string key;
	public int order;
}

using System;
using System.Collections.Generic;

/// <summary>
/// Result of get_coin_sale.
/// </summary>
[Serializable]
public class CoinSaleResult_Json
{
	public CoinSaleInfo_Json coinSaleInfo;
	public List<CoinSaleList_Json> coinSaleList;
}

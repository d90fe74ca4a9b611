using System;
using System.Collections.Generic;

/// <summary>
/// Packages and coin products of the shop page (game init shopInfo).
/// </summary>
[Serializable]
public class ShopList
{
	public List<PackageList_Json> shopPackageList;
	public List<CoinList_Json> shopCoinList;
}

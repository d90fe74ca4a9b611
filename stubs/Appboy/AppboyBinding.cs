// Stand-in for the Braze (Appboy) Unity SDK: purchases reported to it are logged.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Appboy
{
	public static class AppboyBinding
	{
		public static void LogPurchase(string productId, string currencyCode, decimal price, int quantity, Dictionary<string, object> properties) =>
			Debug.LogFormat("[Braze stand-in] purchase {0} x{1} {2} {3} {4}", productId, quantity, price, currencyCode, properties != null ? JsonConvert.SerializeObject(properties) : "");
	}
}

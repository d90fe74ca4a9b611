// Stand-in for Unity IAP's receipt-validation namespace (UnityEngine.Purchasing.Security): imported by the game, no type of it used.
namespace UnityEngine.Purchasing.Security
{
	internal static class PurchasingSecurityNamespace { }
}

/// <summary>
/// What a stashed store receipt bought.
/// </summary>
public enum ReceiptPurchaseType
{
	COIN,
	PACKAGE,
}

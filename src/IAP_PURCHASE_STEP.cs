/// <summary>
/// Steps of a store purchase or restore, for the purchase-step app event.
/// </summary>
public enum IAP_PURCHASE_STEP
{
	UI_CLICK,
	IAP_REQUEST,
	IAP_SUCCES,
	IAP_FAIL,
	PURCHASE_SUCCESS,
	PURCHASE_FAIL,
	RESTORE_REQUEST,
	RESTORE_SUCCES,
	RESTORE_FAIL,
	RESTORE_ERROR,
}

/// <summary>
/// Why a receipt restore failed; 101 and up are the server's error codes.
/// </summary>
public enum RestoreErrorType
{
	UNKNOWN = 0,
	NETWORK_FAIL = 1,
	ITEM_INFO_NOT_EXIST = 2,
	SERVER_IOS_TRANSACTION_ERROR = 101,
	SERVER_EMPTY_RECEIPT = 102,
	SERVER_DUPLICATED_RECEIPT = 103,
	SERVER_AOS_SSL_ERROR = 104,
	TID_DUPLICATED = 105,
}

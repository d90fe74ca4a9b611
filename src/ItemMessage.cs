using System;
using System.Collections.Generic;

/// <summary>
/// Reply element of message_get: the inbox.
/// </summary>
[Serializable]
public class ItemMessage
{
	public List<MessageInfo_Json> result;
}

using System;

/// <summary>
/// Entry of game init popupList; nothing reads its contents.
/// </summary>
[Serializable]
public class PopupList_Json
{
}

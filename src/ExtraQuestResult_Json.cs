using System;

/// <summary>
/// Result of quest_extra_claim; the client reads nothing from it.
/// </summary>
[Serializable]
public class ExtraQuestResult_Json
{
}

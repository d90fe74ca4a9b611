using System;

/// <summary>
/// Entry of the saved ADRewardList; nothing reads its contents.
/// </summary>
[Serializable]
public class AdReward_Json
{
}

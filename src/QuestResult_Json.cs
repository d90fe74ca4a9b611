using System;
using System.Collections.Generic;

/// <summary>
/// A quest_process reply element: the whole quest state.
/// </summary>
[Serializable]
public class QuestResult_Json
{
	public List<QuestInfo_Json> questProcessInfo;
	public QuestBasicInfo_Json questBasicInfo;
	public QuestExtraInfo_Json questExtraInfo;
}

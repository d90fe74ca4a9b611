using System;

/// <summary>
/// One stored tutorial flag (game init logTutorial): type is a GameConstant.FlagType value.
/// </summary>
[Serializable]
public class TutorialFlag
{
	public int type;
	public int flag;
}

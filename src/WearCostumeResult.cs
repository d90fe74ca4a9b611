using System;

/// <summary>
/// Reply of set_wear_costume.
/// </summary>
[Serializable]
public class WearCostumeResult
{
	public bool success;
	public string message;
}

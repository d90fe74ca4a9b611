using System;

/// <summary>
/// Payload of the generic Items reply wrapper; nothing reads its contents.
/// </summary>
[Serializable]
public class ResultObj
{
}

/// <summary>
/// One goal of a level: the kind of block or obstacle to remove and how many.
/// </summary>
public class CollectObject
{
	public DropObjectType collectObjectType;
	public int count;
}

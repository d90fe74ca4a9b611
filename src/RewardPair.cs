/// <summary>
/// Pairs an id with a count, both set once by the constructor.
/// </summary>
public class RewardPair
{
	public int id;
	public int count;

	public RewardPair(int _id, int _count)
	{
		id = _id;
		count = _count;
	}
}

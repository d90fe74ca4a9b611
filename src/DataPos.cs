/// <summary>
/// A board cell: column x (0 to 4) and row y (0 at the top).
/// </summary>
public class DataPos
{
	public int x;
	public int y;

	public DataPos()
	{
	}

	public DataPos(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

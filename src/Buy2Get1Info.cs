/// <summary>
/// Buy-2-get-1 state kept by Buy2Get1Manager: whether the event is on and the popup cool time left.
/// </summary>
public class Buy2Get1Info
{
	public bool activated;
	public int coolTime;

	public void Reset()
	{
		activated = false;
		coolTime = 0;
	}
}

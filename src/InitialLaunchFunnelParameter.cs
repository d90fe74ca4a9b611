/// <summary>
/// Parameter of a launch-funnel step that has none.
/// </summary>
public enum InitialLaunchFunnelParameter
{
	Null,
}

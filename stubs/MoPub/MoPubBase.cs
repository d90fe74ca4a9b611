// Stand-in for the MoPub SDK's configuration types (global namespace MoPubBase).
using System.Collections.Generic;

/// <summary>
/// Plain data holders only: these settings are stored, not applied.
/// </summary>
public class MoPubBase
{
	public enum LogLevel { MPLogLevelDebug = 20, MPLogLevelInfo = 30, MPLogLevelNone = 70 }

	public class SdkConfiguration
	{
		public string AdUnitId;
		public LogLevel LogLevel;
		public MediatedNetwork[] MediatedNetworks;
	}

	public class MediatedNetwork
	{
		public Dictionary<string, object> NetworkConfiguration;
	}

	public class SupportedNetwork : MediatedNetwork
	{
		public class AppLovin : SupportedNetwork { }
	}
}

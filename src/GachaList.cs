using System;
using System.Collections.Generic;

/// <summary>
/// Reply element of get_spec_gacha: the items each machine can give (machine_type 1 = free,
/// 2 = coin; tag 1 = shown on the machine).
/// </summary>
[Serializable]
public class GachaList
{
	[Serializable]
	public class GachaItem
	{
		public int machine_type;
		public int tag;
		public int reward_1;
	}

	public List<GachaItem> result;
}

/*
 * Nests a serializable data class holding an integer id, a name, a remaining time and two
 * reward/count pairs.
 */
using UnityEngine;


public class Network {
	//contents
	public class contents
	{	  
		[System.Serializable]
		public class Respnse_Welcomeback
		{
			public int sid						;
			public string name					;
			public int remain_time				;
			public int reward_1					;
			public int reward_1_num				;
			public int reward_2					;
			public int reward_2_num				;

		}
	}

}

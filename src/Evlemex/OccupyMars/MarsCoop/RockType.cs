using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    /// <summary>
    /// First letter is from rock name, and letters after underscore(_) mean 
    /// R-Red, U-Uranium
    /// IMPORTANT: Its only used in coop
    /// </summary>
	[Tooltip("First letter is from rock name, and letters after underscore(_) mean R-Red, U-Uranium IMPORTANT: Its only used in coop")]
	public enum RockType
	{
		/// <summary>
		/// NULL is 0 and the default. Values follow declaration order, so inserting a member shifts
		/// every later value.
		/// </summary>
		NULL,
		B,
		B_R,
		B_RU,
		C,
		C_R,
		C_RU,
		D,
		D_R,
		E,
		E_R,
		E_RU,
		F,
		F_R,
		G,
		G_R,
		H,
		H_R,
		I,
		I_R,
		J,
		J_R,
		K,
		K_R,
		MODCLIFFA,
		MODCLIFFB,
		MODCLIFFD,
		MEDIUMB
	}
}

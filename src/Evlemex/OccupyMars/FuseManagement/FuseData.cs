/*
 * Value struct holding a fuse's enabled, on and damaged flags and an int power direction.
 */
namespace Evlemex.OccupyMars.FuseManagement
{
	public struct FuseData
	{
		public bool isEnable;
		public bool isOn;
		public bool isDamaged;
		public int powerDirection;
	}
}

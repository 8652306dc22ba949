/*
 * Internal contract for objects that supply a string identifier for saving.
 */
namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
	internal interface IIdentifyable
	{
		string GetSaveIdentifier();
	}
}

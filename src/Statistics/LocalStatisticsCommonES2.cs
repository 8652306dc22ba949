using System;

namespace Statistics
{
	/// <summary>
	/// The common part of a local statistics description in a save. Nothing reads its values yet.
	/// </summary>
	[Serializable]
	public class LocalStatisticsCommonES2
	{
	}
}

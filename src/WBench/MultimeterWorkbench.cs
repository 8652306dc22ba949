/*
 * A BaseTool that also exposes a MultimeterStation set in the inspector.
 */
using UnityEngine;
using UltimateSurvival;

namespace WBench
{
public class MultimeterWorkbench : BaseTool
	{
		[SerializeField]
		private MultimeterStation station;
		public MultimeterStation Station { get { return station; } }
	}
}

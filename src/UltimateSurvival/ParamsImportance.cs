/*
 * Holds four inspector weights, each limited to 0–1; importancesSummary adds them into a total
 * between 0 and 4.
 */
using UnityEngine;

namespace UltimateSurvival {

	[System.Serializable]
	public class ParamsImportance {
		[Range (0,1)] public float oxygenImportance;
		[Range (0,1)] public float hungerImportance;
		[Range (0,1)] public float thirstImportance;
		[Range (0,1)] public float hoursAwakeImportance;

		public float importancesSummary
		{
			get { return oxygenImportance + 
			             hungerImportance +
			             thirstImportance + 
			             hoursAwakeImportance;}

		}
	}
}

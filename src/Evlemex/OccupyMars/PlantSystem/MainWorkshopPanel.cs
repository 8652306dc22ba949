/*
 * A HubBuildingPanel subtype that adds nothing and inherits all behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class MainWorkshopPanel : HubBuildingPanel
	{
	}
}

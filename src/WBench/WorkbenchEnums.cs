/*
 * Shared enums for the workbench: item and board kinds, tools, part models, the kind of
 * interactable an object is, and the style of a notification.
 */
using UnityEngine;

namespace WBench
{
    public class WorkbenchEnums
    {
		public enum ItemType
		{
			CircusBoard,
			Blueprint,
		}

		 public enum BoardType
        {
			Ant_A,
			Ant_B,
			Ant_C,
			Ant_D,
			Ant_E,
			Blueprint
        }

		/// <summary>
		/// ScrewDriver is member 0, so any unset ToolType field holds it.
		/// </summary>
		public enum ToolType
        {
			ScrewDriver,
			Multimeter,
            Soldering,
			HotAir,
			Lamp,
			Hand
		}

		/// <summary>
		/// Members are numbered in order, and Unity serializes enums as their numbers, so inserting
		/// members before existing ones would change saved values.
		/// </summary>
		public enum PartType
		{
			Coil1,
			Coil2,
			Coil3,
			Coil4,
			Coil5,
			Coil6,
			Memory1,
			Monolithic1,
			Monolithic2,
			Resistor1,
			Resistor2,
			Resistor3,
			Resistor4,
			Drive1,
			Drive2,
			CPU1,
			CPU2,
			CPU3,
			Plug1,
			Path,
			Memory2,
			Monolithic3,
			Radiator1,
			Memory3,
			Resistor5

        }

		public enum InteractableType
		{
			Object,
			Case,
			Tool,
			UI,
			Spot,
			Station,
			Phial,
			BigPhial, 
			Crushable
		}

		/// <summary>
		/// Passed with each notification to choose how it is shown.
		/// </summary>
		public enum NotificationType
		{
			Warning,
			Information,
			Instruction
		}
	}
}

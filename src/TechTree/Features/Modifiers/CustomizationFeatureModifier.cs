/*
 * Adds each recipe name in the serialized whatRecipesUnlock list to the inventory controller's
 * recipe inventory when applied; an empty list adds nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace TechTree.Features.Modifiers
{
	[Serializable]
	public class CustomizationFeatureModifier : IFeatureModifier
	{
		[SerializeField] private List<string> whatRecipesUnlock = new List<string>();
		public void ApplyModifier()
		{
			foreach (var recipe in whatRecipesUnlock)
			{
				UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.recipeInventory.Add(recipe);
			}
		}
	}
}

/*
 * Botany research table: after the base Start finds the building piece, sets the Botany category
 * and its prompt translation key.
 */
using Evlemex.OccupyMars.TechTree;
using UltimateSurvival;
using UltimateSurvival.BuildingConstructor.PiecesHighlighting;
using UnityEngine;

namespace TechTree
{
    public class BotanyTable : BaseTable
    {
        protected override void Start()
        {
            base.Start();

            tech = TechTreeEnums.Category.Botany;
            tableKeyTranslation = KeyTranslation.BotanyTechTreeTable;
        }
    }
}

/*
 * Asset that groups building names into named, translatable categories over a BuildingsSectionData
 * list; BuildingsSection clones one UI category per entry. The strings in each category are piece
 * names, matched against SingleBuilding.pieceName.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.BuildingsUI
{
    [Serializable]
    [CreateAssetMenu(fileName = "BuildingsSectionDataCategories", menuName = "Buildings/Buildings categories in tablet")]
    public class BuildingsSectionDataCategories : ScriptableObject
    {
        public BuildingsSectionData data;
        public List<Category> categories = new List<Category>();

        /// <summary>
        /// Appends rather than replaces: it adds one "Data Building" category holding every piece
        /// name in data order, so running it twice leaves two such categories.
        /// </summary>
        private void GetAllDataFromScriptable()
        {
            var allData = data.GetAllBuildingData();
            var allName = new List<string>();
            for (int i = 0; i < allData.Count; i++)
            {
                allName.Add(allData[i].pieceName);
            }
            categories.Add(new Category("Data Building", allName));
        }
    }

    [Serializable]
    public class Category
    {
        public Sprite categoryImage;
        public string categoryName;
        public KeyTranslation keyTranslation;
        public List<string> buildings;

        public Category()
        {
            // A new category starts with a placeholder name and an empty building list.
            this.categoryName = "New Category";
            this.buildings = new List<string>();
        }

        public Category(string name, List<string> buildings)
        {
            this.categoryName = name;
            // The name list is copied, so later edits to the source list do not change this
            // category.
            this.buildings = new List<string>(buildings);
        }
    }
}

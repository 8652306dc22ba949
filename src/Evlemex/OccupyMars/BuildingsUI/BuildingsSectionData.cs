/*
 * Asset that lists the buildings shown in the tablet menu, each entry tying a piece name to a
 * prefab, translation keys and an icon. GetBuilding returns the first entry whose piece name
 * matches exactly. Two private helpers maintain the list: one replaces it with entries read from
 * the building pieces under a PipboyGUI in the scene, and the other copies each prefab's own piece
 * name into its entry.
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
    [CreateAssetMenu(fileName = "BuildingsSectionData", menuName = "Buildings/Buildings in tablet")]
    public class BuildingsSectionData : ScriptableObject
    {
        public List<SingleBuilding> data = new List<SingleBuilding>();

        public List<SingleBuilding> GetAllBuildingData()
        {
            return data;
        }

        public SingleBuilding GetBuilding(string buildingName)
        {
            // List.Find returns null when no name matches; when names repeat, the first entry
            // wins.
            return data.Find(s => s.pieceName == buildingName);
        }

        private void GetBuildingPieces()
        {
            PipboyGUI pipboyGUI = FindObjectOfType<PipboyGUI>();
            List<UltimateSurvival.GUISystem.BuildingPiece> buildingPieces = new List<UltimateSurvival.GUISystem.BuildingPiece>();
            // Without a PipboyGUI in the scene, the existing list is left unchanged.
            if (!pipboyGUI)
                return;
            // Passing true includes inactive pieces in the search.
            pipboyGUI.GetComponentsInChildren(true, buildingPieces);

            if (pipboyGUI)
            {
                data.Clear();
            }
            for (int i = 0; i < buildingPieces.Count; i++)
            {
                Translate translate = buildingPieces[i].GetComponentInChildren<Translate>();
                // The icon is read from the second child of each piece; a missing Image gives a
                // null sprite, and a missing Translate gives a default key.
                Image image = buildingPieces[i].transform.GetChild(1).GetComponent<Image>();
                data.Add(new SingleBuilding(buildingPieces[i].PieceName, buildingPieces[i].BuildableObject,
                    translate ? translate.translation : default(KeyTranslation), image ? image.sprite : null));
            }
        }

        private void SetNameFromObject()
        {
            for (int i = 0; i < data.Count; i++)
            {
                // Each entry's name is compared with m_PieceName on its prefab and overwritten
                // when they differ, so GetBuilding lookups match the prefab's name.
                if (data[i].pieceName != data[i].objectToSpawn.GetComponent<UltimateSurvival.Building.BuildingPiece>().m_PieceName)
                {
                    string name = data[i].objectToSpawn.GetComponent<UltimateSurvival.Building.BuildingPiece>().m_PieceName;
                    Debug.Log("Zamieniam " + data[i].pieceName + " :: na :: " + name);
                    data[i].pieceName = name;
                }
            }

        }
    }

    [Serializable]
    public class SingleBuilding
    {
        public string pieceName;
        public Sprite image;
        public KeyTranslation nameTranslationKey;
        public KeyTranslation descriptionTranslationKey;
        public UltimateSurvival.Building.BuildingPiece objectToSpawn;

        /// <summary>
        /// This constructor leaves the description key at its default.
        /// </summary>
        public SingleBuilding(string BuildiongName, UltimateSurvival.Building.BuildingPiece prefab, KeyTranslation key, Sprite sprite)
        {
            pieceName = BuildiongName;
            objectToSpawn = prefab;
            nameTranslationKey = key;
            image = sprite;
        }
    }
}

/*
 * Shows a summary of decoded pendrives: a total experience line plus one row per tech tree
 * category. GenerateItemsInfo is the entry point. It writes the total, makes sure each category
 * has a row cloned from the template, then fills the rows of the categories found in the list. The
 * dictionary keeps the rows across calls, so clones are made once and later calls only update
 * them. DeactivateElements resets row values without destroying them.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    public class PendrivesDecodingInfoPanel : MonoBehaviour
    {
        [SerializeField] private TMP_Text fullEXPInfo;
        [SerializeField] private DecodingInfo exampleDecodingInfo;

        [SerializeField] private DetailedInfoPendrives detailedInfoBiology;
        [SerializeField] private DetailedInfoPendrives detailedInfoElectricity;
        [SerializeField] private DetailedInfoPendrives detailedInfoChemistry;
        [SerializeField] private DetailedInfoPendrives detailedInfoMaterials;
        [SerializeField] private DetailedInfoPendrives detailedInfoMechanics;

        /// <summary>
        /// Cloned rows keyed by category; GenerateBaseElements adds each category once, and every
        /// later call reuses them.
        /// </summary>
        private Dictionary<TechTreePanel.CategoryType, DecodingInfo> createdInfoElements =
            new Dictionary<TechTreePanel.CategoryType, DecodingInfo>();

        private void GenerateBaseElements()
        {
            DecodingInfo decodingInfoElement = null;
            DetailedInfoPendrives detailedInfoPendrivesCategory = null;
            foreach (TechTreePanel.CategoryType descriminant in Enum.GetValues(typeof(TechTreePanel.CategoryType)))
            {
                detailedInfoPendrivesCategory = GetCorrectValue(descriminant);
                if (!createdInfoElements.ContainsKey(descriminant))
                {
                    // Clones are parented beside the template so they join the same layout; the
                    // template itself is never filled.
                    decodingInfoElement = Instantiate(exampleDecodingInfo, exampleDecodingInfo.transform.parent);
                    createdInfoElements.Add(descriminant, decodingInfoElement);
                    // The row label and icon come from the serialized detail asset that
                    // GetCorrectValue picks for this category.
                    decodingInfoElement.Init(detailedInfoPendrivesCategory.PendriveNameTranslation,
                        detailedInfoPendrivesCategory.PendriveSprite);
                    decodingInfoElement.gameObject.SetActive(true);
                }
            }
        }

        public void GenerateItemsInfo(List<PendriveInfoHolders> pendrivesDecoded)
        {
            // The total sums PendrivesXP over the list and shows two decimals after the translated
            // label, e.g. entries of 1.5 and 0.25 give "1.75".
            fullEXPInfo.text = Language.Get(KeyTranslation.FullExperience) + GetFullXP(pendrivesDecoded).ToString("F2");
            GenerateBaseElements();
            DecodingInfo decodingInfoElement = null;
            foreach (var pendrive in pendrivesDecoded)
            {
                // Only categories present in the list get a quantity and XP; other rows keep what
                // they last showed or were reset to.
                decodingInfoElement = createdInfoElements.GetValueOrDefault(pendrive.GetPendriveCategory());
                decodingInfoElement.SetPendriveQantity(pendrive.PendrivesDecoded);
                decodingInfoElement.SetPendrvieXP(pendrive.PendrivesXP);
                decodingInfoElement.gameObject.SetActive(true);
            }
        }

        public void DeactivateElements()
        {
            foreach (var decodingInfo in createdInfoElements.Values)
            {
                decodingInfo.ResetValues();
            }
        }

        /// <summary>
        /// BOTANY maps to the biology asset, the other four categories map to the field of the same
        /// name, and any other value gives null.
        /// </summary>
        private DetailedInfoPendrives GetCorrectValue(TechTreePanel.CategoryType categoryType)
        {
            switch (categoryType)
            {
                case TechTreePanel.CategoryType.BOTANY:
                    return detailedInfoBiology;
                case TechTreePanel.CategoryType.ELECTRICITY:
                    return detailedInfoElectricity;
                case TechTreePanel.CategoryType.CHEMISTRY:
                    return detailedInfoChemistry;
                case TechTreePanel.CategoryType.MATERIALS:
                    return detailedInfoMaterials;
                case TechTreePanel.CategoryType.MECHANICS:
                    return detailedInfoMechanics;
            }

            return null;
        }

        private float GetFullXP(List<PendriveInfoHolders> pendrivesDecoded)
        {
            float totalXP = 0.0f;
            foreach (var pendrive in pendrivesDecoded)
            {
                totalXP += pendrive.PendrivesXP;
            }

            return totalXP;
        }
    }
}

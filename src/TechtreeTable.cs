/*
 * Serializable tech-tree data. DetailedInfoPendrives holds a translated name and a sprite for
 * display. PendriveInfoHolders holds one category's decode count, XP and technology list.
 * TechtreeTableES2 bundles a decoding flag with a list of those holders. Both holder classes
 * derive from SaveObject and keep parameterless constructors alongside their value constructors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using EnhancedUI.EnhancedScroller.Editor;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.TechTree;
using UnityEngine;
using TechTree;

/// <summary>
/// Unity serializes the private fields marked SerializeField, and read-only properties expose them
/// to code.
/// </summary>
[Serializable]
public class DetailedInfoPendrives
{
    #region FIELDS
    [SerializeField] private KeyTranslation pendriveNameTranslation;
    [SerializeField] private Sprite pendriveSprite;
    #endregion
    #region PROPERTIES
    public KeyTranslation PendriveNameTranslation => pendriveNameTranslation;

    public Sprite PendriveSprite => pendriveSprite;
    #endregion
}

/// <summary>
/// Saved progress for one category. The category is kept as a string and parsed back on read.
/// Progress for one pendrive holder. TechTreeTechnologies starts as an empty list, not null.
/// </summary>
[Serializable]
public class PendriveInfoHolders : SaveObject
    {
        #region FIELDS
        private string pendriveCategory;
        private int pendrivesDecoded;
        private float pendrivesXP;
        #endregion
        /// <summary>
        /// Public fields, unlike the private values above, which are reached only through their
        /// properties.
        /// </summary>
        public int ID;
        public int TabsNumber;
        public int PendriveTablesNumber;

        [SerializeField] public List<TechTreeTechnologyES2> TechTreeTechnologies = new List<TechTreeTechnologyES2>();
        #region PROPERTIES 
        public string PendriveCategory
        {
            get => pendriveCategory;
            set => pendriveCategory = value;
        }

        public int PendrivesDecoded
        {
            get => pendrivesDecoded;
            set => pendrivesDecoded = value;
        }

        public float PendrivesXP
        {
            get => pendrivesXP;
            set => pendrivesXP = value;
        }
        #endregion
        public PendriveInfoHolders()
        {
        }

        public PendriveInfoHolders(string pendriveCategory, int pendrivesDecoded, float pendrivesXP)
        {
            this.pendriveCategory = pendriveCategory;
            this.pendrivesDecoded = pendrivesDecoded;
            this.pendrivesXP = pendrivesXP;
        }

        public TechTreePanel.CategoryType GetPendriveCategory()
        {
            // Parsing ignores case; on a null or unknown name the out value is the enum's default
            // (zero) value, so a bad name reads as that value and throws no error.
            Enum.TryParse(pendriveCategory, true, out TechTreePanel.CategoryType typeCategory);

            return typeCategory;
        }

        public void AddNewPendrive()
        {
            pendrivesDecoded++;
        }

        public void AddExp(float value)
        {
            // There is no cap or sign check, so a negative value lowers the XP.
            pendrivesXP += value;
        }

        /// <summary>
        /// Resets only the count and the XP; ID, the tab counts, the category and
        /// TechTreeTechnologies are kept.
        /// </summary>
        public void ClearData()
        {
            pendrivesDecoded = 0;
            pendrivesXP = 0;
        }
    }

    public class TechtreeTableES2 : SaveObject
    {
        #region FIELDS
        private bool decoding;
        
        private List<PendriveInfoHolders> pendriveInfoHolders = new List<PendriveInfoHolders>();
        #endregion
        #region PROPERTIES
        public bool Decoding
        {
            get=> decoding;
            set => decoding = value;
        }
        public List<PendriveInfoHolders> PendriveInfoHolders
        {
            get => pendriveInfoHolders;
            // The setter stores the given list as it is, unlike the value constructor, which
            // copies it.
            set => pendriveInfoHolders = value;
        }
        #endregion
    public TechtreeTableES2()
    {
    }

    public TechtreeTableES2(bool decoding, List<PendriveInfoHolders> pendriveInfoHolders)
    {
        this.decoding = decoding;
        // Copies into a new list, so later adds and removes on the argument don't affect this
        // object, though the holder objects are shared; a null argument throws
        // ArgumentNullException.
        this.pendriveInfoHolders = new List<PendriveInfoHolders>(pendriveInfoHolders);
    }

}

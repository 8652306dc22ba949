/*
 * Keeps a sprite lookup keyed by string ID and declares empty virtual InitPanel overloads that
 * panel subclasses override for unit vitals, a plant spot or a pickup item. SetSpriteLibrary
 * replaces the whole lookup.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.PlantSystem;
using Sirenix.OdinInspector;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.UI.InfoDisplayer
{
    public class BaseInfoDisplayer : SerializedMonoBehaviour
    {
        private Dictionary<string, Sprite> spriteLibrary = new Dictionary<string, Sprite>();

        public void SetSpriteLibrary(Dictionary<string, Sprite> spriteLibrary)
        {
            this.spriteLibrary = spriteLibrary;
        }

        protected Sprite GetSpriteFromLibrary(string spriteID)
        {
            // An unknown ID yields null, the default that TryGetValue leaves in the out value.
            spriteLibrary.TryGetValue(spriteID, out var sprite);

            return sprite;
        }

        public virtual void InitPanel(GenericVitals stats)
        {
        }

        public virtual void InitPanel(PlaceForPlant stats)
        {
        }

        public virtual void InitPanel(SavableItem raycastedItem)
        {
        }
    }
}

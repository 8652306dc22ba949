/*
 * Declares creating a named bottle from two IEnumerator factories, one of them taking a
 * KeyTranslation, and removing an empty bottle from an ItemContainer given a new item.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using System.Collections;
using System;

namespace Evlemex.Scripts.Buildings
{
    public interface IBottleCreator
    {
        void CreateBottle(string bottleName, Func<KeyTranslation, IEnumerator> notOxygenEnumerator, Func<IEnumerator> progressEnumerator);

        void RemoveEmptyBottle(ItemContainer inventory, SavableItem newSavableItem);
    }
}

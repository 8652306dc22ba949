/*
 * Runs the last growth stage of a greenhouse plant: it grows to full size, ripens and can regrow
 * fruit, hands fruit to the player, and grinds the plant into organic waste. UpdatePlant moves
 * growStatus forward through grow. Once the plant is at Max, a regrowing plant moves regrowStatus
 * forward through Regrow. Both paths show the fruit objects and scale fruitCount by grainBonus
 * when they finish. Harvests go through PickupFruits, which can be reached from OnInteract,
 * OnInteractEnd, doOnTimeEnd or Grind. A pickup variant shows its fruits when its stored grow
 * status is at Max, and PlotIndicator recolours and shows or hides a marker.
 */
using System.Collections.Generic;
using UnityEngine;
using static UltimateSurvival.ItemProperty;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{

    /// <summary>
    /// Plant stage that carries fruit; it adds regrowth, harvesting and grinding on top of the base
    /// Plant behaviour.
    /// </summary>
    public class PlantLastStage : Plant
    {
        /// <summary>
        /// Filled from the item's GHFruitName property; CreateFruitPrototype uses it to look up the
        /// fruit item in the inventory database.
        /// </summary>
        public string fruitName;
        /// <summary>
        /// Number of Grind calls still needed before the plant turns into waste; it counts down
        /// from 60 and is set back to 60 three seconds after the last grind.
        /// </summary>
        protected int grindHp = 60;

        [UnityEngine.SerializeField] 
        private FloatRange regrowStatusFloatRange;
        public FloatRange RegrowStatusFloatRange => regrowStatusFloatRange;

        [UnityEngine.SerializeField]
        protected bool canRegrow = false;
        
        /// <summary>
        /// Visual fruit objects; they are shown when ripening finishes and hidden when fruit is
        /// picked up.
        /// </summary>
        public List<GameObject> fruits = new List<GameObject>();

        /// <summary>
        /// Together with lastAlertTime, this limits the "too big" alert to one every two seconds.
        /// </summary>
        private AlertType lastAlertType;
        private float lastAlertTime;
        /// <summary>
        /// Set by CheckPlayerTookQuestVeggies and passed as a flag to TryAddItem for every later
        /// harvest.
        /// </summary>
        private bool veggieQuestItem = false;
        public void SetRegrowStatus(float value)
        {
            // Writes Current directly, with no clamp to the range's Min or Max.
            regrowStatusFloatRange.Current = value;
        }

        public override void SetPlantProperties()
        {
            // The base call runs first, so ItemToAdd and the base fields are loaded before the
            // fruit-specific properties are read.
            base.SetPlantProperties();
            fruitName = ItemToAdd.GetPropertyValue("GHFruitName").String;
            if (ItemToAdd.HasProperty("GHRegrowStatus"))
            {
                regrowStatusFloatRange = ItemToAdd.GetPropertyValue("GHRegrowStatus").FloatRange;
                canRegrow = true;
            }
        }
        
        public override void SetPlantPropertiesToSavableItem()
        {
            base.SetPlantPropertiesToSavableItem();

            // Only regrowing plants write the regrow range back, because only they are known to
            // own the GHRegrowStatus property.
            if (canRegrow)
                ItemToAdd.GetPropertyValue("GHRegrowStatus").SetValue(UltimateSurvival.ItemProperty.Type.FloatRange, regrowStatusFloatRange);
        }

        public int howManyFruitsDisable(int actualFruitCount, int maxFruitCount)
        {
            // Gives the complement of howManyFruitsEnable. Example: 4 fruits, actual 1, max 3
            // gives 1/3*4 = 1.33, truncated to 1 enabled, so 3 are disabled.
            return fruits.Count - (int)(actualFruitCount / (float)maxFruitCount * fruits.Count);
        }

        public int howManyFruitsEnable(int actualFruitCount, int maxFruitCount)
        {
            // The cast truncates toward zero. Example: 4 fruits, actual 3, max 6 gives 3/6*4 = 2
            // enabled.
            return (int)(actualFruitCount / (float)maxFruitCount * fruits.Count);
        }

        public override void OnInteract(PlayerEventHandler player)
        {
            // A fully grown plant is harvested and its place reset; if PickupFruits fails because
            // durability is zero, the base interaction runs instead.
            if (Mathf.Approximately(growStatusFloatRange.Current, growStatusFloatRange.Max))
            {
                if (PickupFruits())
                {
                    MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                    ResetPlantPlace();
                    
                }
                else
                    base.OnInteract(player);
            }
            else
            {
                base.OnInteract(player);
            }
        }

        public override void OnInteractEnd(PlayerEventHandler player)
        {
            if (Mathf.Approximately(growStatusFloatRange.Current, growStatusFloatRange.Max))
            {
                if (PickupFruits())
                {
                    MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                    ResetPlantPlace();
                }
            }
            else
            {
                // Below full size, plants at 100 or less follow the base behaviour; larger plants
                // only show the throttled "too big" alert.
                if (growStatusFloatRange.Current <= 100)
                {
                    base.OnInteractEnd(player);
                }
                else
                {
                    // Example: an alert shown at time 10 suppresses further alerts up to and
                    // including time 12, and one at 12.1 is shown.
                    if (lastAlertType == AlertType.TooBig && lastAlertTime + 2f >= Time.time)
                        return;
                    
                    lastAlertType = AlertType.TooBig;
                    lastAlertTime = Time.time;
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertPlantIsTooBig),
                        Values.NotificationValue.LOW_PRIORITY, true);
                }
            }
        }

        protected SavableItem GetFruitSavableItem()
        {
            var prototype = CreateFruitPrototype();

            // Builds a single stack of fruitCount fruit that carries the prototype's bonus
            // properties.
            var fruitSavableItem = new SavableItem(prototype.ItemData, fruitCount, prototype.CurrentPropertyValues);
            
            // Stamps the stack's UpdateDate with the value that GHManager.howManyUpdates returns
            // through its out argument.
            GHManager.howManyUpdates("", out var currDate);
            fruitSavableItem.GetPropertyValue("UpdateDate")
                .SetValue(UltimateSurvival.ItemProperty.Type.String, currDate);
            return fruitSavableItem;
        }
        
        private void CheckPlayerTookQuestVeggies(SavableItem fruitsToAdd)
        {
            var referenceGetter = MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub;
            // Each quest name that matches the fruit sets veggieQuestItem and is removed from the
            // shared list, so that name is no longer matched on later harvests.
            for (int i = 0; i < referenceGetter.listOfVeggiesNames.Count; i++)
            {
                if (fruitsToAdd.Name == referenceGetter.listOfVeggiesNames[i])
                {
                    veggieQuestItem = true;
                    referenceGetter.listOfVeggiesNames.Remove(fruitsToAdd.Name);
                }
            }
        }
        
        private bool PickupFruits()
        {
            // Returns false only when durability is zero or below. Otherwise fruit goes to the
            // main inventory, then the hotbar, and whatever is left is dropped.
            if (getDurability() > 0)
            {
                int numberOfPickedUpFruits = 0;
                int numberOfPickedUpFruitsHotbar = 0;
                SavableItem fruitSavableItem = GetFruitSavableItem();
                
                // The quest check runs only in Campaign mode, with a quest hub present and quest
                // vegetables still listed.
                if (DataManager.Instance.GetMode() == GameMode.Campaign && MonoSingleton<QuestController>.Instance.questReferenceGetterHub
                    && (MonoSingleton<QuestController>.Instance.questReferenceGetterHub as QuestReferenceGetterHub).listOfVeggiesNames.Count != 0)
                {
                    CheckPlayerTookQuestVeggies(fruitSavableItem);
                }

                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(fruitSavableItem, out numberOfPickedUpFruits, veggieQuestItem);
                if (numberOfPickedUpFruits < fruitCount)
                {
                    // A new stack is built holding only what the main inventory refused, so the
                    // hotbar is offered just the remainder.
                    fruitSavableItem = new SavableItem(fruitSavableItem.ItemData, fruitCount - numberOfPickedUpFruits, fruitSavableItem.CurrentPropertyValues);

                    UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(fruitSavableItem, out numberOfPickedUpFruitsHotbar, veggieQuestItem);
                    if (numberOfPickedUpFruits + numberOfPickedUpFruitsHotbar < fruitCount)
                    {
                        // Example: fruitCount 10, main inventory takes 6 and the hotbar takes 3,
                        // so a stack of 1 is dropped.
                        fruitSavableItem = new SavableItem(fruitSavableItem.ItemData, fruitCount - (numberOfPickedUpFruits + numberOfPickedUpFruitsHotbar), fruitSavableItem.CurrentPropertyValues);

                        MonoSingleton<InventoryController>.Instance.Try_DropItem(fruitSavableItem);
                    }
                }

                MonoSingleton<GameEvents>.Instance.CallOnFruitGathered(speciesName, (ulong)fruitCount);
                for (int i = 0; i < fruits.Count; i++)
                    fruits[i].SetActive(false);

                if (DataManager.Instance.GetMode() == GameMode.FreePlay)
                    UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_GREATEST_BOTANIST);

                // The count shown includes only fruit placed in the inventory or hotbar; dropped
                // fruit is left out, so the example above reports 9.
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(fruitSavableItem.ItemData, numberOfPickedUpFruits + numberOfPickedUpFruitsHotbar));

                return true;
            }
            return false;
        }

        protected override void doOnTimeEnd()
        {
            // Acts only on a ripe plant that still has fruit; otherwise it falls through to the
            // size check.
            if (fruitCount != 0 && UnityEngine.Mathf.Approximately( growStatusFloatRange.Current, growStatusFloatRange.Max))
            {
                // A regrowing plant whose fruit has not ripened again only closes the progress
                // panel.
                if (canRegrow && !Mathf.Approximately(regrowStatusFloatRange.Current, regrowStatusFloatRange.Max))
                {
                    MonoSingleton<ProgressPanel>.Instance.hide();
                    return;
                }
                if (!PickupFruits())
                    return;
                
                MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                // Starting regrowStatus at Min lets UpdatePlant's regrow branch build it back up
                // toward Max.
                regrowStatusFloatRange.Current = regrowStatusFloatRange.Min;
                if (canRegrow)
                    activateFruits(false);
                else
                {
                    ResetPlantPlace();
                    // A non-regrowing plant frees its place, and a Field container also loses one
                    // soil level.
                    if (parentPlace.parentPlantsContainer is Field)
                    {
                        (parentPlace.parentPlantsContainer as Field).soil -= 1;
                        (parentPlace.parentPlantsContainer as Field).UpdateSoilLvl();
                    }
                }

                MonoSingleton<ProgressPanel>.Instance.hide();
            }
            else
            {
                if (growStatusFloatRange.Current <= 100)
                {
                    base.doOnTimeEnd();
                }
                else
                {
                    if (lastAlertType == AlertType.TooBig && lastAlertTime + 2f >= Time.time)
                        return;
                    
                    lastAlertType = AlertType.TooBig;
                    lastAlertTime = Time.time;
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertPlantIsTooBig),
                        Values.NotificationValue.LOW_PRIORITY, true);
                }
            }
        }

        private SavableItem CreateFruitPrototype()
        {
            ItemData itemData = new ItemData();

            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(fruitName, out itemData);

            SavableItem fruitSavableItem = new SavableItem(itemData);

            var seedBonus = fruitSavableItem.GetPropertyValue("GHSeedsBonus").Float;
            seedBonus.Current = seedsBonus;
            fruitSavableItem.GetPropertyValue("GHSeedsBonus").SetValue(UltimateSurvival.ItemProperty.Type.Float, seedBonus);

            var speedBonus = fruitSavableItem.GetPropertyValue("GHSpeedBonus").Float;
            speedBonus.Current = this.speedBonus;
            fruitSavableItem.GetPropertyValue("GHSpeedBonus").SetValue(UltimateSurvival.ItemProperty.Type.Float, speedBonus);

            return fruitSavableItem;
        }

        //Returns true, if it has done growing.
        public override bool UpdatePlant(float maxGrowStatus, float plantConditions)
        {
            // Plants at zero durability neither grow nor regrow, and the method reports false.
            if(getDurability() > 0)
            {
                float currentGrow = growStatusFloatRange.Current;

                if (currentGrow < maxGrowStatus)
                {
                    //plant conditions is between 0 and 1. So a normal growth speed, should be about the value plantConditions can vary.
                    //With an improved growthspeed by a seed or something, plantConditions result can be over 1 and grow faster.
                    float newValue = normalGrowValue * plantConditions;
                    // Example: normalGrowValue 1 and plantConditions 0.8 give 0.8. That is
                    // multiplied by PLANT_SPEED_MODIFIER, then a speedBonus of 0.25 raises the
                    // result by a quarter.
                    newValue *= Values.GreenHouseValue.PLANT_SPEED_MODIFIER;
                    newValue += newValue * speedBonus;

                    //if plant container grow max is lower, plant will grow slower for 25%.
                    if (!Mathf.Approximately(parentPlace.parentPlantsContainer.maxGrowStatus, growStatusFloatRange.Max))
                    {
                        // The device penalty and the grain bonus exclude each other: grain bonus
                        // builds only in a container whose maxGrowStatus matches the plant's Max.
                        newValue -= newValue * Values.GreenHouseValue.BAD_DEVICE_MINUS_PLANT_GROW;
                    }
                    else
                    {
                        if (plantConditions >= Values.GreenHouseValue.PLANT_CONDITION_TO_GRAIN_BONUS)
                        {
                            //if plant gets perfect condition it will give a small grain bonus to the plant.
                            grainBonus = UnityEngine.Mathf.Clamp(grainBonus + (newValue / Values.GreenHouseValue.GRAIN_BONUS_PARAMETER), 0, Values.GreenHouseValue.GRAIN_BONUS_MAX);
                        }
                    }

                    // Growth is clamped to the container's maxGrowStatus. If that is below the
                    // plant's own Max, grow never reaches Max, so the plant stops short and never
                    // ripens.
                    return grow(UpperClamp(newValue + currentGrow, maxGrowStatus));
                }
                else if (canRegrow)
                {
                    if (Mathf.Approximately(currentGrow, growStatusFloatRange.Max))
                    {
                        float currentRegrowGrow = regrowStatusFloatRange.Current;

                        // Regrowth skips PLANT_SPEED_MODIFIER and the device penalty, and it is
                        // clamped to 100 rather than to the range's Max.
                        float newValue = normalGrowValue * plantConditions;
                        newValue += newValue * speedBonus;

                        return Regrow(UpperClamp(newValue + currentRegrowGrow, 100f));
                    }
                }
            }
            return false;
        }

        public override bool grow(float toValue)
        {
            if (growStatusFloatRange.Current < growStatusFloatRange.Max)
            {
                // The first value at or above Max finishes growth. Calls made after that return
                // false because Current is no longer below Max.
                if (growStatusFloatRange.Max <= toValue)
                {
                    // The growth event is skipped while save data is loading, so restored plants
                    // do not raise it again.
                    if(!DataManager.isLoadData)
                        MonoSingleton<GameEvents>.Instance.CallOnPlantGrowed(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                    
                    growStatusFloatRange.Current = growStatusFloatRange.Max;
                    changeAnimState();

                    // Example: fruitCount 4 with grainBonus 0.3 adds RoundToInt(1.2) = 1 fruit,
                    // giving 5.
                    if (grainBonus > 0)
                        fruitCount += Mathf.RoundToInt(fruitCount * grainBonus);

                    activateFruits();
                    
                    // A newly ripened plant starts with full regrow status, so doOnTimeEnd and
                    // Grind treat its fruit as ready.
                    regrowStatusFloatRange.Current = regrowStatusFloatRange.Max;

                    Collider c = GetComponent<Collider>();
                    // The collider is enabled only at this point, so the plant can be interacted
                    // with only once it is fully grown.
                    if (c)
                        c.enabled = true;

                    return true;
                }
                else
                {
                    growStatusFloatRange.Current = toValue;
                    changeAnimState();
                    return false;
                }
            }
            return false;
        }

        protected bool Regrow(float toValue)
        {
            // Works like grow but on the regrow range, without changing the animation or the
            // collider. The grain bonus is applied again on each completed regrowth.
            if (regrowStatusFloatRange.Current < regrowStatusFloatRange.Max)
            {
                if (regrowStatusFloatRange.Max <= toValue)
                {
                    if(!DataManager.isLoadData)
                        MonoSingleton<GameEvents>.Instance.CallOnPlantGrowed(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                    
                    regrowStatusFloatRange.Current = regrowStatusFloatRange.Max;

                    if (grainBonus > 0)
                        fruitCount += Mathf.RoundToInt(fruitCount * grainBonus);

                    activateFruits();
                    return true;
                }
                else
                {
                    regrowStatusFloatRange.Current = toValue;
                    return false;
                }
            }
            return false;
        }

        public override void activateFruits(bool value = true)
        {
            for (int i = 0; i < fruits.Count; i++)
                if (fruits[i] != null) fruits[i].SetActive(value);
        }
        protected void RegenerateHP()
        {
            grindHp = 60;
        }

        public void Grind()
        {
            // Each call costs one HP. Reaching exactly zero converts the plant; any other value
            // reschedules regeneration.
            grindHp -= 1;
            if (grindHp == 0)
            {
                CancelInvoke("RegenerateHP");

                ItemData id;
                MonoSingleton<InventoryController>.Instance.Database.FindItemByName("OrganicWaste", out id);

                // Example: a plant GHWaste of 10 and an OrganicWaste GHWaste of 3 give 3 waste
                // items, because the fraction is truncated.
                int wasteCount = (int)(ItemToAdd.GetPropertyValue("GHWaste").Float.Current / new SavableItem(id).GetPropertyValue("GHWaste").Float.Current);
                int numberOfPickedUpWaste = 0;
                int numberOfPickedUpWasteHotbar = 0;
                
                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(id, wasteCount, out numberOfPickedUpWaste);
                if (numberOfPickedUpWaste < wasteCount)
                {
                    UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(id, wasteCount - numberOfPickedUpWaste, out numberOfPickedUpWasteHotbar);
                    if (numberOfPickedUpWaste + numberOfPickedUpWasteHotbar < wasteCount)
                    {
                        MonoSingleton<InventoryController>.Instance.dropItemInWorld(transform.position, id, wasteCount - (numberOfPickedUpWaste + numberOfPickedUpWasteHotbar));
                    }
                }
                

                MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());

                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(id, numberOfPickedUpWaste + numberOfPickedUpWasteHotbar));
                MonoSingleton<HPCirclePanel>.Instance.hide();

                // Ripe fruit is also handed over before the place is reset, but only when the
                // plant cannot regrow or its regrowth has finished.
                if (fruitCount != 0 && Mathf.Approximately(growStatusFloatRange.Current, growStatusFloatRange.Max))
                {
                    if (!canRegrow || Mathf.Approximately(regrowStatusFloatRange.Current, regrowStatusFloatRange.Max))
                    {
                        if (PickupFruits())
                        {
                            MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                        }
                    }
                }
                // The place is reset whether or not fruit was collected.
                ResetPlantPlace();
            }
            else
            {
                // Cancelling first means only the latest grind's timer is pending, so HP is
                // restored three seconds after grinding stops.
                CancelInvoke("RegenerateHP");
                Invoke("RegenerateHP", 3f);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops any pending RegenerateHP call scheduled by Grind.
            CancelInvoke("RegenerateHP");
        }
        public void ShowGrindHPCirclePanel()
        {
            MonoSingleton<HPCirclePanel>.Instance.show(ItemToAdd.TranslationName);
            // The fill amount is the fraction of grind HP left. Example: 45 HP left fills 0.75 of
            // the circle.
            MonoSingleton<HPCirclePanel>.Instance.fillImage(grindHp / 60f);
        }
    }

    /// <summary>
    /// Pickup form of a fruit-bearing plant; it rebuilds its look from the GHGrowStatus property
    /// stored on ItemToAdd.
    /// </summary>
    public class PlantLastStageItemPickup : PlantItemPickup
    {
        public List<GameObject> fruits = new List<GameObject>();
        public override void changeAnimState()
        {
            if (!ItemToAdd) { Debug.Log("Not ItemToAdd in PlantLastStageItemPickup"); return; }
            var growStatus = ItemToAdd.GetPropertyValue("GHGrowStatus");
            if (growStatus != null)
            {
                var growRange = growStatus.FloatRange;
                // The Grow animation is placed at the normalized progress. Example: Min 0, Max 200
                // and Current 50 start it at 0.25.
                anim.Play("Grow", 0, (growRange.Current - growRange.Min) / (growRange.Max - growRange.Min));

                if (Mathf.Approximately(growRange.Current, growRange.Max))
                {
                    activateFruits();
                }
            }
            else Debug.Log("PlantLastStageItemPickup GHGROWSTATUS is NULL!");
        }
        /// <summary>
        /// Unlike PlantLastStage.activateFruits, this loop always shows the fruit and does not skip
        /// null entries.
        /// </summary>
        public void activateFruits()
        {
            for (int i = 0; i < fruits.Count; i++)
                fruits[i].SetActive(true);
        }
    }

    /// <summary>
    /// Scene marker for a plot whose colour and visibility are set from outside.
    /// </summary>
    public class PlotIndicator : MonoBehaviour
    {
        public Material myMaterial;

        public void Init()
        {
            // Init must run before ChangeColor. Unity's renderer.material returns this renderer's
            // own material instance, so colour changes affect only this indicator.
            myMaterial = GetComponent<MeshRenderer>().material;
        }

        public void ChangeColor(Color newColor)
        {
            // Sets the shader property named _Color0 on the cached material.
            myMaterial.SetColor("_Color0", newColor);
        }

        public void SwitchVisibility(bool visibility)
        {
            gameObject.SetActive(visibility);
        }
    }
}

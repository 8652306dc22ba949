/*
 * Manages one planting spot inside a plant container. It forwards look-at and interact events to
 * the plant it holds, lets the player plant a carried seedling or pour a carried waste tank, and
 * drives the plot highlights shown while something is carried. A place may belong to a
 * PlaceForPlantGroup. When the container's largest plant stage, or the stage of the plant being
 * placed, is 4 or more, the group's first place (the master) holds the plant for the whole group,
 * so GetPlant, IsOccupyPlace, Seat and the crate moves all redirect there. Planting, loading and
 * crate moves all end by registering the plant with parentPlantsContainer, which stores the
 * species and max stage that later checks read.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Sounds;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;
namespace Evlemex.OccupyMars.PlantSystem
{
    public class PlaceForPlant : InteractableObject, ISurfaceSound
    {
        public static int baseNumberOfSoil = 2;
        /// <summary>
        /// The plant grown on this place, or null when empty; when a grouped place gets a
        /// stage-4-or-higher plant, the master's field holds it, so read it through GetPlant rather
        /// than directly.
        /// </summary>
        public Plant plant;

        /// <summary>
        /// Hidden from the Inspector and set from outside; the raycast, interaction, planting and
        /// crate methods all read it, so it has to be assigned before the player can look at this
        /// place.
        /// </summary>
        [HideInInspector]
        public BasePlantsContainer parentPlantsContainer;

        /// <summary>
        /// Highlight for this single place, initialised in Awake and recoloured by ChangeColor.
        /// </summary>
        [SerializeField]
        protected PlotIndicator plotIndicator;

        /// <summary>
        /// Null for a standalone place; when set, large plants are redirected to the group's master
        /// and the group's shared indicator is also used.
        /// </summary>
        [SerializeField]
        protected PlaceForPlantGroup placeForPlantGroup;

        /// <summary>
        /// True while this place shows a highlight because the player looked at it carrying a
        /// plant; OnRaycastUpdate and OnRaycastEnd use it to hide that highlight once before
        /// recomputing or leaving.
        /// </summary>
        bool lastDragable;

        /// <summary>
        /// Initialises the indicator when the object wakes, before any raycast can switch or
        /// recolour it.
        /// </summary>
        void Awake()
        {
            plotIndicator.Init();
        }

        /// <summary>
        /// Picks the place that actually holds the plant. If this place is grouped and the
        /// container's current max stage is 4 or more, the plant lives on placesForPlant[0];
        /// otherwise it is this place's own field. Example: a grouped place in a container at max
        /// stage 5 returns the master's plant even when its own field is null.
        /// </summary>
        public Plant GetPlant()
        {
            if (placeForPlantGroup != null && parentPlantsContainer.GetActualMaxStagePlant() >= 4)
                return placeForPlantGroup.GetMasterPlaceForPlant().plant;
            else
                return plant;
        }

        /// <summary>
        /// Same redirection as GetPlant, reduced to a null test; the event methods check it first
        /// so the GetPlant call that follows has a plant to forward to.
        /// </summary>
        public bool IsOccupyPlace()
        {
            if (placeForPlantGroup != null && parentPlantsContainer.GetActualMaxStagePlant() >= 4)
            {
                if (placeForPlantGroup.GetMasterPlaceForPlant().plant != null)
                    return true;
                else
                    return false;
            }
            else
            {
                if (plant != null)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// True only when the player is carrying one of the two plant pickup types; a waste tank or
        /// any other item gives false.
        /// </summary>
        public bool IsDragablePlant()
        {
            return GameController.LocalPlayer.SelectedDragableObject.Get() != null && (GameController.LocalPlayer.SelectedDragableObject.Get() is PlantItemPickup || GameController.LocalPlayer.SelectedDragableObject.Get() is PlantLastStageItemPickup);
        }

        /// <summary>
        /// Ignored while a drag animation plays. The base always receives interaction as allowed,
        /// while the plant receives the caller's own flag.
        /// </summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            base.OnRaycastStart(player, true);

            if (this.IsOccupyPlace())
            {
                GetPlant().OnRaycastStart(player, allowInteraction);
            }
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            // Drops the previous frame's highlight first so it is rebuilt from scratch below;
            // without this, a highlight shown while carrying a plant would stay lit after the item
            // is put away.
            if (lastDragable == true)
            {
                lastDragable = false;
                this.SwitchVisibility(false, parentPlantsContainer.GetActualMaxStagePlant());
            }

            base.OnRaycastUpdate(player, true);

            // On an occupied place, carrying a plant shows a highlight sized by the container's
            // current max stage instead of forwarding the hover to the plant.
            if (this.IsOccupyPlace())
            {
                if (this.IsDragablePlant() == true)
                {
                    this.lastDragable = true;
                    this.SwitchVisibility(true, parentPlantsContainer.GetActualMaxStagePlant());
                }
                else
                {
                    GetPlant().OnRaycastUpdate(player, allowInteraction);
                }
            }
            else
            {
                if (this.IsDragablePlant() == true)
                {
                    this.lastDragable = true;

                    // On an empty place, the highlight is sized by the carried item's
                    // PlantMaxStage only when the container has enough soil, so a stage-4 seedling
                    // lights the group's indicator; otherwise the highlight stays off.
                    if (parentPlantsContainer.CanSustainPlant())
                        this.SwitchVisibility(true, (GameController.LocalPlayer.SelectedDragableObject.Get() as PlantItemPickup).ItemToAdd.GetPropertyValue("PlantMaxStage").Int.Current);
                    else
                        this.SwitchVisibility(false, parentPlantsContainer.GetActualMaxStagePlant());
                }
            }
        }

        /// <summary>
        /// Hides the progress panel and clears the first crosshair message before dropping any
        /// highlight and passing the end event to the plant.
        /// </summary>
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            MonoSingleton<ProgressPanel>.Instance.hide();

            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText(string.Empty);

            if (lastDragable == true)
            {
                lastDragable = false;
                this.SwitchVisibility(false, parentPlantsContainer.GetActualMaxStagePlant());
            }

            if (this.IsOccupyPlace())
            {
                GetPlant().OnRaycastEnd(player);
            }
        }

        /// <summary>
        /// Three outcomes, in priority order: a carried waste tank adds nitrogen (grouped places
        /// only), an empty place takes a carried plant after a chain of checks, and an occupied
        /// place hands the interaction to its plant. Each refused check pushes one console notice.
        /// </summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            // The interaction sound plays before any check, so it is heard even when planting is
            // refused.
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, (int)InterfaceSounds.InteractItemPlant, false);

            // The tank is recognised by item name; on a standalone place this branch does nothing,
            // and because it is matched first, the place is not planted either.
            if (GameController.LocalPlayer.SelectedDragableObject.Get() != null && GameController.LocalPlayer.SelectedDragableObject.Get() is ItemPickup && (GameController.LocalPlayer.SelectedDragableObject.Get() as ItemPickup).ItemToAdd.Name == "WasteTank")
            {
                if (placeForPlantGroup != null)
                {
                    parentPlantsContainer.plantController.AddNitrogen((GameController.LocalPlayer.SelectedDragableObject.Get() as ItemPickup).ItemToAdd.GetPropertyValue("GHWaste").Float.Current);
                    SavableItem t = (GameController.LocalPlayer.SelectedDragableObject.Get() as ItemPickup).ItemToAdd;
                    // The last tank in the stack stops the drag and destroys the held object;
                    // otherwise one unit is taken from the stack, e.g. a stack of 3 becomes 2 and
                    // stays in hand.
                    if (t.CurrentInStack == 1)
                    {
                        DragableObject dragableObject = GameController.LocalPlayer.SelectedDragableObject.Get();
                        GameController.LocalPlayer.DragObject.TryStop();
                        GameObject.Destroy(dragableObject.gameObject);
                    }
                    else
                        t.CurrentInStack--;

                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.AddedNitrogenToDome), Values.NotificationValue.LOW_PRIORITY, true, default, 16, InfoPanelManager.MType.Info);
                }
            }
            else if (this.GetPlant() == null)
            {
                if (IsDragablePlant() == true)
                {
                    //Test czy ilosc rosliny wystarcza by ja posadzic
                    if (parentPlantsContainer.CanSustainPlant())
                    {
                        SavableItem plantToSeat = (GameController.LocalPlayer.SelectedDragableObject.Get() as PlantItemPickup).ItemToAdd;
                        if (parentPlantsContainer.mySpecieName == "" || parentPlantsContainer.mySpecieName == plantToSeat.GetPropertyValue("GHSpecies").String)
                        {
                            // Past the species check, an item whose GHGrowStatus exceeds the
                            // container's maxGrowStatus is refused with the too-big notice.
                            Debug.Log("Mam w rece rosline i zgadza sie gatunek");
                            //Test czy gatunek jest taki sam i pozwala na dodanie rosliny
                            if (plantToSeat.GetPropertyValue("GHGrowStatus").FloatRange.Current <= parentPlantsContainer.maxGrowStatus)
                            {
                                Debug.Log("Sadze roslinke");
                                ItemProperty.Float currentDurability = plantToSeat.GetPropertyValue("Durability").Float;
                                string last;
                                // The number of elapsed updates comes back together with a date in
                                // last, which replaces the item's UpdateDate before durability is
                                // adjusted.
                                int nbrUpdates = GHManager.howManyUpdates(plantToSeat.GetPropertyValue("UpdateDate").String, out last);
                                plantToSeat.GetPropertyValue("UpdateDate").SetValue(ItemProperty.Type.String, last);
                                if (nbrUpdates > 0)
                                {
                                    // Durability shifts by DURABILITY_LOSS per elapsed update and
                                    // is clamped to 0..Default, and the pickup shows the result as
                                    // a fraction. For example, Default 100, Current 40, 2 updates
                                    // and a per-update value of -15 give 10, shown as 0.1. A plant
                                    // left at 0 is refused with the withered notice.
                                    currentDurability.Current = Mathf.Clamp(currentDurability.Current + (float)Values.GreenHouseValue.DURABILITY_LOSS * nbrUpdates, 0, currentDurability.Default);
                                    plantToSeat.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, currentDurability);
                                    (GameController.LocalPlayer.SelectedDragableObject.Get() as PlantItemPickup).setDurability(currentDurability.Current / currentDurability.Default);
                                }
                                //Test czy jest jeszcze roslinka ok, czy nie zeszla pod ziemie przez czas ktorego nie aktualzowalem danych!!!!
                                if (currentDurability.Current != 0)
                                {
                                    //robie cache aby jezeli uzyje ostatnia sztuke mi nie zniknie slot z inventora
                                    int dragIdCache = GameController.LocalPlayer.SelectedDragableObject.Get().GetDragId();
                                    //resetuje typ szufelki do pozycji spoczynku, taki moment gdy zasiewam
                                    PlayerAnimatorController.Instance.SetDragType(-1);

                                    // Plants with a max stage below 4 always pass; larger ones
                                    // need this place, and its group if it has one, to allow stage
                                    // IV.
                                    if (plantToSeat.GetPropertyValue("PlantMaxStage").Int.Current < 4 || this.CanHaveIVStage())
                                    {
                                        // In a group, a stage-4-or-higher plant is created on the
                                        // master place so it occupies the whole group; smaller
                                        // ones stay on this place.
                                        if (placeForPlantGroup != null)
                                        {
                                            if (plantToSeat.GetPropertyValue("PlantMaxStage").Int.Current >= 4)
                                                placeForPlantGroup.GetMasterPlaceForPlant().CreatePlant(plantToSeat.GetPropertyValue("GHPlantName").String, plantToSeat.GetPropertyValue("GHSpeedBonus").Float.Current, plantToSeat.GetPropertyValue("GHSeedsBonus").Float.Current, plantToSeat.GetPropertyValue("GHGrainBonus").Float.Current, plantToSeat.GetPropertyValue("GHGrowStatus").FloatRange.Current, plantToSeat.GetPropertyValue("Durability").Float.Current, plantToSeat.GetPropertyValue("GHSpecies").String);
                                            else
                                                CreatePlant(plantToSeat.GetPropertyValue("GHPlantName").String, plantToSeat.GetPropertyValue("GHSpeedBonus").Float.Current, plantToSeat.GetPropertyValue("GHSeedsBonus").Float.Current, plantToSeat.GetPropertyValue("GHGrainBonus").Float.Current, plantToSeat.GetPropertyValue("GHGrowStatus").FloatRange.Current, plantToSeat.GetPropertyValue("Durability").Float.Current, plantToSeat.GetPropertyValue("GHSpecies").String);
                                        }
                                        else
                                            CreatePlant(plantToSeat.GetPropertyValue("GHPlantName").String, plantToSeat.GetPropertyValue("GHSpeedBonus").Float.Current, plantToSeat.GetPropertyValue("GHSeedsBonus").Float.Current, plantToSeat.GetPropertyValue("GHGrainBonus").Float.Current, plantToSeat.GetPropertyValue("GHGrowStatus").FloatRange.Current, plantToSeat.GetPropertyValue("Durability").Float.Current, plantToSeat.GetPropertyValue("GHSpecies").String);


                                        // The held object is fetched before the stack changes. On
                                        // the last unit the drag is force-stopped and both
                                        // selections are cleared before destruction; otherwise one
                                        // unit is consumed and the drag pose cached above, reset
                                        // by SetDragType(-1), is restored.
                                        DragableObject d = GameController.LocalPlayer.SelectedDragableObject.Get();
                                        if (plantToSeat.CurrentInStack == 1)
                                        {
                                            GameController.LocalPlayer.DragObject.ForceStop();
                                            GameController.LocalPlayer.SelectedDragableObject.Set(null);
                                            GameController.LocalPlayer.SelectedPickable.Set(null);
                                            GameObject.Destroy(d.gameObject);
                                        }
                                        else
                                        {
                                            plantToSeat.CurrentInStack--;
                                            PlayerAnimatorController.Instance.SetDragType(dragIdCache);
                                        }

                                        // GetPlant now resolves to the new plant, including the
                                        // master's when the plant went there; returning skips the
                                        // notice branches.
                                        MonoSingleton<GameEvents>.Instance.CallOnPlantSeeded(GetPlant().speciesName, parentPlantsContainer.getTypeName());
                                        return;
                                    }
                                }
                                else
                                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertWitheredToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16, InfoPanelManager.MType.Info);
                            }
                            else
                            {
                                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertTooBigToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16, InfoPanelManager.MType.Info);
                            }
                        }
                        else
                        {
                            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotsameTypeToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16, InfoPanelManager.MType.Info);
                        }
                    }
                    else
                    {
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotEnoughSoilToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16, InfoPanelManager.MType.Info);
                    }
                }

            }
            else
            {
                //Wypisuje bo jeszcze jest roslinka na planszy i nie otwiera sie visibility
                MonoSingleton<ProgressPanel>.Instance.hide();

                GameController.Crossair.listOfMessages[0].Toggle(false, false);
                GameController.Crossair.listOfMessages[0].SetText(string.Empty);

                GetPlant().OnInteract(player);
            }
        }

        /// <summary>
        /// Forwards to the plant only when occupied, but clears the progress panel and crosshair
        /// text in every case.
        /// </summary>
        public override void OnInteractEnd(PlayerEventHandler player)
        {
            if (this.IsOccupyPlace())
            {
                GetPlant().OnInteractEnd(player);
            }

            //Wypisuje bo jeszcze jest roslinka na planszy i nie otwiera sie visibility
            MonoSingleton<ProgressPanel>.Instance.hide();

            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText(string.Empty);
        }

        /// <summary>
        /// Loads the prefab from Resources under Plants\ plus plantName, parents it to this place
        /// at its local origin with a random yaw between 0 and 250 degrees, sets the bonuses and
        /// links the plant back to this place. Every CreatePlant variant and LoadPlant start here
        /// and finish with CreatePlantSubEnd.
        /// </summary>
        void CreatePlantSub(string plantName, float speedB, float seedB, float grainB)
        {
            this.plant = (Instantiate(Resources.Load("Plants\\" + plantName), Vector3.zero, Quaternion.identity, this.transform)as GameObject).GetComponent<Plant>();
            this.plant.InitAwake();
            this.plant.transform.localPosition = Vector3.zero;
            Vector3 randomRotate = new Vector3(0, Random.Range(0f, 250f), 0);
            this.plant.transform.localEulerAngles = randomRotate;

            this.plant.SetPlantProperties(seedB, speedB, grainB);

            this.plant.parentPlace = this;
        }

        /// <summary>
        /// Registers the new plant with the container, records its species and max stage there and
        /// marks the indicator occupied; the soil, species and stage checks in later interactions
        /// read these values. In a group, the plant's own collider and all child colliders,
        /// inactive ones included, are enabled.
        /// </summary>
        void CreatePlantSubEnd(string specieName)
        {
            parentPlantsContainer.plantSeated(this.plant, FPManager.Instance);
            parentPlantsContainer.mySpecieName = specieName;
            this.ChangeColor(parentPlantsContainer.IndicatorOccupiedColor);
            parentPlantsContainer.SetActualMaxStagePlant(plant.PlantMaxStage);

            if (placeForPlantGroup != null)
            {
                Collider mainCollider = plant.GetComponent<Collider>();

                if (mainCollider)
                {
                    mainCollider.enabled = true;
                }

                Collider[] secondaryColliders = plant.GetComponentsInChildren<Collider>(true);
                foreach (Collider c in secondaryColliders)
                {
                    c.enabled = true;
                }
            }
        }

        /// <summary>
        /// Used by SeatBase; no grow status or durability is set between creation and registration.
        /// </summary>
        void CreatePlant(string plantName, float speedB, float seedB, float grainB, string specieName)
        {
            CreatePlantSub(plantName, speedB, seedB, grainB);
            CreatePlantSubEnd(specieName);
        }

        /// <summary>
        /// Used for a carried seedling: copies its grow status and absolute durability onto the new
        /// plant before registering it.
        /// </summary>
        void CreatePlant(string plantName, float speedB, float seedB, float grainB, float growStatus, float durablitiy, string specieName)
        {
            CreatePlantSub(plantName, speedB, seedB, grainB);
            this.plant.growStatusFloatRange.Current = growStatus;
            this.plant.setDurability(durablitiy);
            CreatePlantSubEnd(specieName);
        }

        /// <summary>
        /// Durability is given as a fraction of the prefab's defaultDurability, e.g. 0.5 with a
        /// default of 80 gives 40.
        /// </summary>
        public void CreatePlant(string plantName, float speedB, float seedB, float grainB, float durablitiyProc, string specieName)
        {
            CreatePlantSub(plantName, speedB, seedB, grainB);
            this.plant.setDurability(durablitiyProc * this.plant.defaultDurability);
            CreatePlantSubEnd(specieName);
        }

        /// <summary>
        /// Grouped places recolour both their own indicator and the group's shared one.
        /// </summary>
        public void ChangeColor(Color newColor)
        {
            if (placeForPlantGroup == null)
            {
                plotIndicator.ChangeColor(newColor);
                return;
            }

            plotIndicator.ChangeColor(newColor);
            placeForPlantGroup.PlotIndicator.ChangeColor(newColor);
        }

        /// <summary>
        /// Rebuilds a saved plant on this place and returns before registration if no plant
        /// component came out. Durability is set before registration and growth after it, and a
        /// PlantLastStage also gets its regrow status back.
        /// </summary>
        public void LoadPlant(PlantES2_V2 save)
        {
            CreatePlantSub(save.prefabName, save.speedBonus, save.seedsBonus, save.grainBonus);
            if (!plant) return;
            this.plant.setDurability(save.durability);
            CreatePlantSubEnd(plant.speciesName);
            this.plant.grow(save.growStatus);

            if(save!=null && plant is PlantLastStage)
            {
                (plant as PlantLastStage).SetRegrowStatus(save.regrowStatus);
            }
        }

        //Zasadzenie roslinki stworzonej przez LOGIKE
        void SeatBase(string seedName, string specieName, float speedB, float seedB)
        {
            // Looks up the seed item by name in the inventory database; an unknown name only logs
            // a message and plants nothing.
            ItemData newItem = null;
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(seedName, out newItem);
            if (newItem != null)
            {
                SavableItem newSavItem = new SavableItem(newItem, 1, null);
                // A one-item SavableItem is built only to read its GHPlantName property; the grain
                // bonus is passed as 0.
                CreatePlant(newSavItem.GetPropertyValue("GHPlantName").String, speedB, seedB, 0, specieName);
                parentPlantsContainer.CallOnPlantWasSeeded(seedName);
                MonoSingleton<GameEvents>.Instance.CallOnPlantSeeded(specieName, parentPlantsContainer.getTypeName());
            }
            else
                Debug.Log("Nie moge znalezc nasionka w bazie itemow");
        }

        /// <summary>
        /// Unlike GetPlant, the redirect to the master depends on the given plantMaxStage, not on
        /// the container's current stage.
        /// </summary>
        public void Seat(string seedName, string specieName, float speedB, float seedB, int plantMaxStage)
        {
            if (placeForPlantGroup != null && plantMaxStage >= 4)
            {
                placeForPlantGroup.GetMasterPlaceForPlant().SeatBase(seedName, specieName, speedB, seedB);
            }
            else
            {
                SeatBase(seedName, specieName, speedB, seedB);
            }
        }

        /// <summary>
        /// Turns the highlight on, sized for the given stage.
        /// </summary>
        public void RefreshHighlightPlace(int plantMaxStage)
        {
            SwitchVisibility(true, plantMaxStage);
        }

        /// <summary>
        /// A standalone place just toggles its own indicator. In a group, showing for a stage below
        /// 4 lights only this place, while stage 4 or more hides every member's indicator and
        /// lights the group's indicator if the group allows stage IV. Hiding turns off this place's
        /// and the group's indicator but leaves other members' alone.
        /// </summary>
        public void SwitchVisibility(bool value, int plantMaxStage = 0)
        {
            if (placeForPlantGroup == null)
            {
                plotIndicator.SwitchVisibility(value);
                return;
            }

            if (value)
            {
                if (plantMaxStage < 4)
                {
                    placeForPlantGroup.PlotIndicator.SwitchVisibility(false);
                    plotIndicator.SwitchVisibility(true);
                }
                else
                {
                    foreach (PlaceForPlant p in placeForPlantGroup.PlacesForPlant)
                    {
                        p.plotIndicator.SwitchVisibility(false);
                    }

                    if (placeForPlantGroup.CanHaveIVStage)
                        placeForPlantGroup.PlotIndicator.SwitchVisibility(true);
                }
            }
            else
            {
                placeForPlantGroup.PlotIndicator.SwitchVisibility(false);
                plotIndicator.SwitchVisibility(false);
            }
        }

        /// <summary>
        /// Skipped while the scene unloads; otherwise reports the held plant as removed, reaching
        /// the container through the plant's own parentPlace.
        /// </summary>
        void OnDestroy()
        {
            if (DataManager.Instance.DuringSceneUnloading)
                return;

            if (plant)
            {
                MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(plant.speciesName, plant.parentPlace.parentPlantsContainer.getTypeName());
            }
        }

        /// <summary>
        /// Reports the removal and lets the plant reset its place; the plant field is not cleared
        /// by this method itself.
        /// </summary>
        public void destroyPlant()
        {
            if (plant != null)
            {
                MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(plant.speciesName, parentPlantsContainer.getTypeName());
                plant.ResetPlantPlace();
            }
        }

        /// <summary>
        /// Redirects the same way as GetPlant, using the container's current max stage.
        /// </summary>
        public void MovePlantToCrate()
        {
            if (placeForPlantGroup != null && parentPlantsContainer.GetActualMaxStagePlant() >= 4)
                placeForPlantGroup.GetMasterPlaceForPlant().MovePlantToCrateBase();
            else
                MovePlantToCrateBase();
        }

        /// <summary>
        /// Expects plant to be set: reports the removal, unregisters the plant from the container,
        /// clears the field and shows the free colour. The plant object itself is not destroyed
        /// here.
        /// </summary>
        void MovePlantToCrateBase()
        {
            MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(plant.speciesName, parentPlantsContainer.getTypeName());
            parentPlantsContainer.plantRemoved(this.plant);
            this.plant = null;
            this.ChangeColor(parentPlantsContainer.IndicatorFreeColor);

        }

        /// <summary>
        /// The redirect uses the incoming plant's max stage rather than the container's.
        /// </summary>
        public void MovePlantFromCrate(Plant plantFromCrate, IPlanter planter)
        {
            if (placeForPlantGroup != null && plantFromCrate.PlantMaxStage >= 4)
                placeForPlantGroup.GetMasterPlaceForPlant().MovePlantFromCrateBase(plantFromCrate, planter);
            else
                MovePlantFromCrateBase(plantFromCrate, planter);
        }

        /// <summary>
        /// Reactivates a plant taken from a crate. It moves the plant, its children and
        /// grandchildren to the default layer (deeper descendants keep their layer) and reparents
        /// it here with identity position, rotation and unit scale. It then records species and
        /// stage on the container before plantSeated, the reverse of CreatePlantSubEnd's order, and
        /// registers the given planter.
        /// </summary>
        public void MovePlantFromCrateBase(Plant plantfromCrate, IPlanter planter)
        {
            plantfromCrate.enabled = true;
            plantfromCrate.gameObject.layer = Values.LayerValue.DEFAULT;
            for (int i = 0; i < plantfromCrate.transform.childCount; i++)
            {
                plantfromCrate.transform.GetChild(i).gameObject.layer = Values.LayerValue.DEFAULT;
                for (int j = 0; j < plantfromCrate.transform.GetChild(i).childCount; j++)
                {
                    plantfromCrate.transform.GetChild(i).GetChild(j).gameObject.layer = Values.LayerValue.DEFAULT;
                }
            }
            plantfromCrate.parentPlace = this;
            this.ChangeColor(parentPlantsContainer.IndicatorOccupiedColor);
            plantfromCrate.transform.parent = this.transform;
            plantfromCrate.transform.localPosition = Vector3.zero;
            plantfromCrate.transform.localRotation = Quaternion.identity;
            plantfromCrate.transform.localScale = Vector3.one;
            plant = plantfromCrate;
            parentPlantsContainer.mySpecieName = plantfromCrate.speciesName;
            parentPlantsContainer.SetActualMaxStagePlant(plant.PlantMaxStage);
            parentPlantsContainer.plantSeated(plantfromCrate, planter);

            if (placeForPlantGroup != null)
            {
                Collider mainCollider = plant.GetComponent<Collider>();

                if (mainCollider)
                {
                    mainCollider.enabled = true;
                }

                Collider[] secondaryColliders = plant.GetComponentsInChildren<Collider>(true);
                foreach (Collider c in secondaryColliders)
                {
                    c.enabled = true;
                }
            }
        }

        /// <summary>
        /// True for a standalone place; a grouped place defers to the group's flag.
        /// </summary>
        public bool CanHaveIVStage()
        {
            if (this.placeForPlantGroup)
            {
                if (!this.placeForPlantGroup.CanHaveIVStage)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Surface sound reported for footsteps on this spot.
        /// </summary>
        public int GetSoundId()
        {
            return (int)SurfaceSounds.GravelHeavy;
        }
    }
}

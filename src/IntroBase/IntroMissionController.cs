/*
 * Drives the intro mission chain. Most After, Cable and Check methods are hooks that end their
 * Mission through QuestController only when CheckCanSetEnd allows it, and several then advance the
 * single visible navigation marker, swap airlock pairs or enable props for the next step. Init
 * must run before any hook, since it builds the navigation copy and fetches the QuestController
 * singleton. The Prepare methods add handlers to PipboyOpen and to the fertelizer and food unit
 * creation events. KillPlayer ends the intro: it ragdolls the player, holds the main camera at a
 * fixed pose for four seconds and then shows the end view.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using Mirror.RemoteCalls;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UnityEngine;
using UnityEngine.Video;
using UltimateSurvival;
using Zenject;
using Evlemex.OccupyMars.Greenhouses;
using UltimateSurvivalMod;
using DG.Tweening;

namespace IntroBase
{
    public class IntroMissionController : MonoBehaviour
    {
        /// <summary>
        /// An ordered set of markers. The hooks show them by step numbers 0 to 9 through
        /// ChangeNavigation, so every hook can work only with at least ten entries.
        /// </summary>
        [SerializeField] private List<GameObject> navigations;
        [Header("Workbench Mission")]
        public Transform workbenchBlocker;
        public CO2ScrubberBoardController pickableBoard;
        public WBench.WorkbenchEnable workbenchEnabler;
        [Space(10)]
        public bool test;
        public ItemPickUpDurability scrubberBoard;
        public List<ItemPickup> fireExtinguishers;
        [Header("Sleep Mission")]
        [SerializeField] private GameObject bedObject;
        [Header("Bathroom Mission")]
        [SerializeField] private GameObject wasteDoor;
        [SerializeField] private GameObject wasteTank;
        [Header("Fire Mission")]
        public List<Fire> fireList = new List<Fire>();
        [Header("Fuse Mission")]
        [SerializeField] private GameObject lightEffects;

        [Header("Mission airlocks")]
        [SerializeField] private GameObject openAirlock1;
        [SerializeField] private GameObject closedAirlock1;
        [SerializeField] private GameObject openAirlock2;
        [SerializeField] private GameObject closedAirlock2;

        [Header("Intro Mission")]
        public Mission sleepMission;
        public Mission drinkMission;
        public Mission tomatoMission;
        public Mission saladMission;
        public Mission openTabletMission;
        public Mission fertilizerMission;
        public Mission processFertilizerMission;
        public Mission govMission;
        public Mission fuseMission;
        public Mission foodProcessMission;
        public Mission foodTakeMission;
        public Mission newsMission;
        public Mission hangarMission;
        public Mission putOutTheFire;
        public Mission takeBoard;
        public Mission repairBoard;
        public Mission takeCableMission;
        public Mission cableMission1;
        public Mission cableMission2;
        public Mission cableMission3;
        public Mission cableMission4;
        public Mission robotMissionCompleted;
        public Mission fireExtinguisherMission;

        [HideInInspector]
        public bool isNavigation = true;
        private List<GameObject> currentObjects;
        /// <summary>
        /// A working copy of navigations made in Init. ChangeNavigation reads from it.
        /// </summary>
        private List<GameObject> currentNavigations;
        private GameObject currentObject, currentNavigation;
        public Transform deathCameraPosition;

        public IntroRoomsController roomsController;
        /// <summary>
        /// Set in Init. Hooks that call it directly dereference null before then.
        /// </summary>
        private QuestController questController;
        public GameObject rocket;

        [SerializeField] private Fertelizer fertelizer;
        [SerializeField] private FoodProcessingUnit foodProcessingUnit;
        public List<GameObject> Navigations => navigations;
        /// <summary>
        /// Order matters: PrepareSleep calls ChangeNavigation(0), which needs currentNavigations,
        /// and later hooks need questController. currentNavigation is set to element 0 here but
        /// only activated by that ChangeNavigation call.
        /// </summary>
        public void Init()
        {
            currentNavigations = new List<GameObject>(navigations);
            currentNavigation = currentNavigations[0];
            workbenchEnabler.enabled = false;
            questController = MonoSingleton<QuestController>.Instance;
            PrepareIntro();
            PrepareSleep();
        }
        private void OnDestroy()
        {
            // Removes the tablet check added by PrepareTabletMission. Removing a handler that was
            // never added has no effect on a C# event.
            GameControllerSecond.PipboyOpen -= CheckMissionTablet;
        }

        public void PrepareIntro()
        {

            if(bedObject)
            {
                // bedObject must carry an IntroBed component; it receives this controller.
                bedObject.GetComponent<IntroBed>().Init(this);
            }
        
            if(rocket != null)
            {
                // The rocket is activated before its particle systems are collected and played.
                rocket.SetActive(true);
                foreach(ParticleSystem system in rocket.GetComponentsInChildren<ParticleSystem>())
                {
                    system.Play();
                }
            }
        }

        public void PrepareTabletMission()
        {
            GameControllerSecond.PipboyOpen += CheckMissionTablet;
        }

        public void PrepareSleep()
        {
            // Shows marker 0, and airlock 2 stays closed until the sleep mission ends.
            ChangeNavigation(0);

            closedAirlock2.SetActive(true);
            openAirlock2.SetActive(false);
        }

        public void AfterSleep()
        {
            // Outside the matching quest stage the guard fails and nothing changes. On success,
            // marker 1 shows, airlock 2 opens, airlock 1 closes and food creation starts reporting
            // to AfterFood.
            if(questController.CheckCanSetEnd(sleepMission))
            {
                questController.QuestEnd(sleepMission);
                ChangeNavigation(1);

                openAirlock2.SetActive(true);
                closedAirlock2.SetActive(false);

                closedAirlock1.SetActive(true);
                openAirlock1.SetActive(false);
                PrepareFoodProcessing();
            }
        }

        public void AfterDrink()
        {
            if(questController.CheckCanSetEnd(drinkMission))
            {
                questController.QuestEnd(drinkMission);
                // The door's InteractableObject and the waste tank are enabled together, and only
                // when wasteDoor is assigned.
                if(wasteDoor)
                {
                    wasteDoor.gameObject.GetComponent<InteractableObject>().enabled = true;
                    wasteTank.SetActive(true);
                }
                // Leaves the same airlock state as AfterSleep: airlock 2 open, airlock 1 closed.
                openAirlock2.SetActive(true);
                closedAirlock2.SetActive(false);

                closedAirlock1.SetActive(true);
                openAirlock1.SetActive(false);
            }
        }

        public void AfterFertilizer()
        {
            if(questController.CheckCanSetEnd(fertilizerMission))
            {
                questController.QuestEnd(fertilizerMission);
                ChangeNavigation(2);
            }
        }
        
        public void PrepareProcessFertelizer()
        {
            // Each soil creation calls AfterProcessFertilizer, whose guard ignores events outside
            // that quest stage. The int value is only logged.
            fertelizer.OnSoilCreate += OnSoilCreated;
        }

        void OnSoilCreated(int value)
        {
            Debug.Log("Created: " + value);
            AfterProcessFertilizer();
        }

        public void AfterProcessFertilizer()
        {
            if(questController.CheckCanSetEnd(processFertilizerMission))
            {
                questController.QuestEnd(processFertilizerMission);
            }
        }

        public void PrepareFoodProcessing()
        {
            // Every call adds another handler, so each food creation then reaches AfterFood once
            // per subscription.
            foodProcessingUnit.OnFoodCreate += OnFoodCreated;
        }

        void OnFoodCreated(int value)
        {
            Debug.Log("Created: " + value);
            AfterFood();
        }

        public void AfterFood()
        {
            if(questController.CheckCanSetEnd(foodProcessMission))
            {
                questController.QuestEnd(foodProcessMission);
            }
        }

        public void AfterTomato()
        {
            if(questController.CheckCanSetEnd(tomatoMission))
            {
                questController.QuestEnd(tomatoMission);
            }
        }

        public void AfterSalad()
        {
            if(questController.CheckCanSetEnd(saladMission))
            {
                questController.QuestEnd(saladMission);
                ChangeNavigation(3);
            }
        }

        public void AfterGov()
        {
            if(questController.CheckCanSetEnd(govMission))
            {
                questController.QuestEnd(govMission);
                ChangeNavigation(4);
            }
        }

        public void AfterFuse()
        {
            if(questController.CheckCanSetEnd(fuseMission))
            {
                questController.QuestEnd(fuseMission);
                // The light effects turn on only once the fuse quest has ended.
                lightEffects.SetActive(true);
                ChangeNavigation(5);
            }
        }

        public void AfterTakeFood()
        {
            if(questController.CheckCanSetEnd(foodTakeMission))
            {
                questController.QuestEnd(foodTakeMission);
            }
        }

        public void AfterNews()
        {
            if(questController.CheckCanSetEnd(newsMission))
            {
                questController.QuestEnd(newsMission);
                ChangeNavigation(6);
            }
        }

        public void AfterHangar()
        {
            if(questController.CheckCanSetEnd(hangarMission))
            {
                questController.QuestEnd(hangarMission);
                ChangeNavigation(7);
            }
        }

        public void AfterFire()
        {
            if(questController.CheckCanSetEnd(putOutTheFire))
            {
                questController.QuestEnd(putOutTheFire);
                ChangeNavigation(8);
            }
        }

        public void AfterBoard()
        {
            if(questController.CheckCanSetEnd(repairBoard))
            {
                questController.QuestEnd(repairBoard);
                ChangeNavigation(9);
            }
        }

        public void AfterCablePickup()
        {
            if(questController.CheckCanSetEnd(takeCableMission))
            {
                questController.QuestEnd(takeCableMission);
            }
        }

        public void CableConnected1()
        {
            if(questController.CheckCanSetEnd(cableMission1))
            {
                questController.QuestEnd(cableMission1);
            }
        }

        public void CableConnected2()
        {
            if(questController.CheckCanSetEnd(cableMission2))
            {
                questController.QuestEnd(cableMission2);
            }
        }

        public void CableConnected3()
        {
            if(questController.CheckCanSetEnd(cableMission3))
            {
                questController.QuestEnd(cableMission3);
            }
        }

        public void CableConnected4()
        {
            if(questController.CheckCanSetEnd(cableMission4))
            {
                questController.QuestEnd(cableMission4);
            }
        }

        public void RobotCompleted()
        {
            if(questController.CheckCanSetEnd(robotMissionCompleted))
            {
                questController.QuestEnd(robotMissionCompleted);
            }
        }

        public void ExtinguisherPicked()
        {
            if(questController.CheckCanSetEnd(fireExtinguisherMission))
            {
                questController.QuestEnd(fireExtinguisherMission);
            }
        }

        public void PreparePutOutFire()
        {
            // Raises the warning icon and the Pipboy panel, which PrepareTakeBoard later clears.
            WarningIconsView.Instance.ChangeIconState(WarningIconType.Warning, true, true);
            for(int i = 0; i < fireList.Count; i++)
            {
                fireList[i].transform.parent.gameObject.SetActive(true);
                // Each IntroFire is given this controller.
                fireList[i].gameObject.AddComponent<IntroFire>().Init(this);
            }

            foreach(ItemPickup item in fireExtinguishers)
            {
                // Null entries are skipped.
                if(item != null)
                item.enabled = true;
            }
            PipboyWarning.Instance.ShowPanel();
        }

        public void PrepareTakeBoard()
        {
            // Makes the scrubber board and the pickable board usable and clears the fire warning.
            scrubberBoard.enabled = true;
            WarningIconsView.Instance.ChangeIconState(WarningIconType.Warning, false, true);
            PipboyWarning.Instance.HidePanel();
            pickableBoard.enabled = true;
        }

        /// <summary>
        /// A countdown of fires still burning. Each CheckMissionFire call lowers it, and
        /// putOutTheFire ends at 0: three calls go 3→2→1→0. The start value is fixed, not taken
        /// from fireList.Count, and it is never reset, so later calls go negative and never end the
        /// quest again. This hook also skips CheckCanSetEnd.
        /// </summary>
        private int index = 3;
        public void CheckMissionFire()
        {
            BetterDebug.Log("IntroBase", "CheckMissionFire");
            index--;
            if(index == 0)
            {
                BetterDebug.Log("IntroBase", "Zaliczam gaszenie ognia");
                // A Unity null check that skips ending the quest when Init has not set
                // questController.
                if(questController)
                {
                    questController.QuestEnd(putOutTheFire);
                }
            }
        }

        public void CheckMissionTakeBoard()
        {
            if(questController.CheckCanSetEnd(takeBoard))
            {
                questController.QuestEnd(takeBoard);
            }
        }

        public void PrepareRepairBoard()
        {
            // Removes the blocker and enables the enabler that Init disabled before calling
            // PreComplete on it.
            workbenchBlocker.gameObject.SetActive(false);
            workbenchEnabler.enabled = true;
            workbenchEnabler.PreComplete();
        }

        public void EquipSpottyBoard()
        {
        }

        
        public void SetSelectedMission(bool value)
        {
            // Turning navigation off also hides the marker currently shown.
            isNavigation = value;
            if(!value && currentNavigation)
            {
                currentNavigation.SetActive(false);
            }
        }

        void ChangeNavigation(int indexToChange)
        {
            // Steps reached while navigation is off are dropped: currentNavigation keeps the old
            // marker, so turning navigation back on later doesn't show the skipped steps.
            if(!isNavigation)
            {
                return;
            }

            if(currentNavigation)
            {
                currentNavigation.SetActive(false);
            }
            // indexToChange must be below the number of navigation entries, or the list indexer
            // throws.
            currentNavigation = currentNavigations[indexToChange];
            currentNavigation.SetActive(true);
        }

        void CheckMissionTablet()
        {
            // Runs on each Pipboy open once PrepareTabletMission has subscribed. The first open
            // while the tablet quest can end shows the panel and ends that quest. Later opens show
            // the panel again only while putOutTheFire can still end.
            if(questController.CheckCanSetEnd(openTabletMission))
            {
                PipboyWarning.Instance.ShowPanel();
                questController.QuestEnd(openTabletMission);
                return;
            }

            if(questController.CheckCanSetEnd(putOutTheFire))
            {
                PipboyWarning.Instance.ShowPanel();
            }
        }

        public void KillPlayer()
        {
            // Leaves first-person view before the ragdoll is switched on.
            if(MonoSingleton<PlayerRagdollController>.Instance.CameraTooger.cameraType == CameraTypeToggler.CameraType.FPP)
            {
                MonoSingleton<PlayerRagdollController>.Instance.CameraTooger.changeCamera();
            }
            MonoSingleton<PlayerRagdollController>.Instance.OnOnlyRagdoll(Vector3.zero);
            StartCoroutine(ActivateEndScreen());
            // Brings back the room lights and the simplified meshes for the end sequence.
            roomsController.ActivateEverything();
        }

        private IEnumerator ActivateEndScreen()
        {
            float timer = 0;
            // Sets the camera pose every frame so it stays at deathCameraPosition. The timer adds
            // scaled deltaTime, so it never reaches 4 while Time.timeScale is 0.
            while(timer < 4)
            {
                Camera.main.transform.position = deathCameraPosition.position;
                Camera.main.transform.rotation = deathCameraPosition.rotation;
                timer += Time.deltaTime;
                yield return null;
            }
            MonoSingleton<EndGameView>.Instance.ShowEndView();
        }
    }
}

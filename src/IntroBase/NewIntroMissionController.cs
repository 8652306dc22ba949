/*
 * Connects the intro quest line to the base's interactive objects. Most missions come as a
 * Before/After pair: the Before method prepares the scene (a flag, a dialogue index, a door or a
 * damaged part) and subscribes its After method to an event of that object. The After method
 * usually unsubscribes and ends the mission through QuestController.Instance.QuestEnd. Some steps
 * chain: leaving the base goes through the floor-0 elevator, then Tony's conversation, then the
 * second elevator, each After subscribing the next handler. Door and NPC objects are switched in
 * stages to open up the base around the first sleep.
 */
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.Dialogue;
using Evlemex.OccupyMars.FuseManagement;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UnityEngine;

namespace IntroBase{
	public class NewIntroMissionController : MonoSingleton<NewIntroMissionController>, ICameraBlend {

		[Header("Tutorials quest")]
		[SerializeField] private Mission finishTuts;
		[SerializeField] private Mission finishFirstTut;
		[SerializeField] private Mission finishSecondTut;

		[Header("Leave Base")]
		[SerializeField] private Mission elevatorTo0;
		[SerializeField] private Mission talkToTony;
		[SerializeField] private Mission elevatorTo02;
		/// <summary>
		/// elevator1 reports arrival for elevatorTo0 and elevator2 for elevatorTo02, both through
		/// OnFloor0Action.
		/// </summary>
		[SerializeField] private ElevatorEnabler elevator1;
		[SerializeField] private ChangeDialogueEvent tonyChangeDialogueEvent;
		[SerializeField] private ElevatorEnabler elevator2;
		/// <summary>
		/// Its DoOnInteract stays disabled from BeforeGoTo0 until Tony's conversation is done.
		/// </summary>
		[SerializeField] private GameObject doorToOutside;

		[Header("Talk to Governor variables")]
		[SerializeField] private Mission talkToGovernorMission;
		[SerializeField] private ChangeDialogueEvent governorChangeDialogueEvent;

		[Header("Talk to Doctor variables")]
		[SerializeField] private Mission talkToDoctorMission;
		[SerializeField] private GameObject doctorConversationTrigger;
		[SerializeField] private ChangeDialogueEvent doctorChangeDialogueEvent;

		[Header("First Sleep variables")]
		[SerializeField] private Mission sleepMission;
		[SerializeField] private Bed bedScript;

		[Header("Drink Water quest")]
		[SerializeField] private Sink sink;
		[SerializeField] private Mission drinkWater;

		[Header("Flush the toilet Mission")]
		[SerializeField] private Mission flushTheToilet;
		[SerializeField] private Toilet toilet;

		[Header("Process Fertilizer Mission")]
		[SerializeField] private Mission processFertilizer;
		[SerializeField] private Fertelizer fertelizer;

		[Header("Talk to Governor Second viariables")]
		[SerializeField] private Mission talkToGovernorSecondMission;
		[SerializeField] private ChangeDialogueEvent governorChangeDialogueSecondEvent;
		/// <summary>
		/// Its dialogue_index is set to 2 when the second governor talk begins.
		/// </summary>
		[SerializeField] private DialogueController goverorDialogueController;

		[Header("Talk to Doctor Second variables")]
		[SerializeField] private Mission talkToDoctorSecondMission;
		[SerializeField] private ChangeDialogueEvent doctorChangeDialogueSecondEvent;

		[Header("Change Fuse variables")]
		[SerializeField] private Mission changeFusesMission;
		[SerializeField] private FuseBox fuseBox;

		[Header("Fix scrubber variables")]
		[SerializeField] private Mission fixSrubber;
		[SerializeField] private CO2Scrubber scrubber;

		[Header("Process Food variables")]
		[SerializeField] private Mission processFood;
		[SerializeField] private FoodProcessingUnit foodProcessingUnit;

		[Header("Watch news variables")]
		[SerializeField] private CafeteriaTV cafeteriaTV;
		[SerializeField] private Mission watchNews;

		[Header("Bingo quest 1 doctor variables")]
		[SerializeField] private Mission bingoQuest1Doctor;

		[Header("Bingo quest 2 botanic variables")]
		[SerializeField] private Mission bb1TalkToRandom;
		[SerializeField] private Mission bb2TalkToBotanic;
		[SerializeField] private Mission bb3ProcessSilicon;
		[SerializeField] private Mission bb4TalkToBotanic;
		[SerializeField] private Mission bb5Soil10;
		[SerializeField] private Mission bb6Pumpkins;
		[SerializeField] private Mission bb7ScreenValues;
		[SerializeField] private Mission bb8TalkToBotanic;
		[SerializeField] private ChangeDialogueEvent maximilianConversationEvent;
		[SerializeField] private ChangeDialogueEvent botanicConversationEvent;
		[SerializeField] private DialogueController maximilianController;
		[SerializeField] private DialogueController botanicController;
	
		[Header("Doors")]
		[SerializeField] private GameObject door1;
		[SerializeField]  private GameObject door2;
		[SerializeField] private GameObject door3;
		[SerializeField] private GameObject door4;

		[Header("NPC")]
		[SerializeField] private GameObject governorNpcBeforeSleep;
		[SerializeField] private GameObject governorNpcAfterSleep;
		[SerializeField] private GameObject doctorNpcBeforeSleep;
		[SerializeField] private GameObject doctorNpcAfterSleep;
		
		private bool isInit = false;
		/// <summary>
		/// Destination for both position and rotation in MovePlayerAfterConversation.
		/// </summary>
		[SerializeField] private Transform behindAirlockPlayerPosition;
		
		/// <summary>
		/// Moves the local player between two CameraBlend.Init calls (true, then false, both with
		/// 3.5 and this as the ICameraBlend). The move happens after the first Init and before
		/// ResetBlend.
		/// </summary>
		public void MovePlayerAfterConversation() {
			CameraBlend.instance.Init(true, this,3.5f);
				GameController.LocalPlayer.transform.position = behindAirlockPlayerPosition.position;
				GameController.LocalPlayer.transform.rotation = behindAirlockPlayerPosition.rotation;
			CameraBlend.instance.ResetBlend();
			CameraBlend.instance.Init(false, this,3.5f);
		}
		
		public void AfterFirstTut() {
			QuestController.Instance.QuestEnd(finishFirstTut);
		}

		/// <summary>
		/// Clears every TargetManager entry before ending finishSecondTut.
		/// </summary>
		public void AfterSecondTut() {
			TargetManager.Instance.Clear();
			QuestController.Instance.QuestEnd(finishSecondTut);
		}

		/// <summary>
		/// Disabling the outside door's DoOnInteract keeps it unusable until AfterTonyConversation
		/// turns it back on.
		/// </summary>
		public void BeforeGoTo0() {
			elevator1.OnFloor0Action += AfterGoTo0;
			doorToOutside.GetComponent<Evlemex.OccupyMars.Utils.DoOnInteract>().enabled = false;
		}

		public void AfterGoTo0() {
			// Unsubscribing first means a later floor-0 arrival does not end the mission again;
			// the other After handlers that unsubscribe follow the same pattern.
			elevator1.OnFloor0Action -= AfterGoTo0;
			QuestController.Instance.QuestEnd(elevatorTo0);
			tonyChangeDialogueEvent.OnConversationIndexChange += AfterTonyConversation;
		}

		public void AfterTonyConversation() {
			tonyChangeDialogueEvent.OnConversationIndexChange -= AfterTonyConversation;
			doorToOutside.GetComponent<Evlemex.OccupyMars.Utils.DoOnInteract>().enabled = true;
			// Re-enables the outside door, ends talkToTony and hands over to elevator2, in that
			// order.
			QuestController.Instance.QuestEnd(talkToTony);
			elevator2.OnFloor0Action += AfterGoTo02;
		}

		public void AfterGoTo02() {
			elevator2.OnFloor0Action -= AfterGoTo02;
			QuestController.Instance.QuestEnd(elevatorTo02);		
		}

		/// <summary>
		/// All four doors are hidden while the governor talk is pending; door1 comes back after it,
		/// and door2 after the doctor talk.
		/// </summary>
		public void BeforeFirstTalkToGovernor() {
			door1.SetActive(false);
			door2.SetActive(false);
			door3.SetActive(false);
			door4.SetActive(false);
			governorChangeDialogueEvent.OnConversationIndexChange += AfterFirstTalkToGovernor;
		}
		
		public void AfterFirstTalkToGovernor() {
			governorChangeDialogueEvent.OnConversationIndexChange -= AfterFirstTalkToGovernor;
			door1.SetActive(true);
			QuestController.Instance.QuestEnd(talkToGovernorMission);
		}
		
		/// <summary>
		/// Activates the object that starts the doctor conversation before listening for its index
		/// change.
		/// </summary>
		public void BeforeFirstTalkToDoctor() {
			doctorConversationTrigger.SetActive(true);
			doctorChangeDialogueEvent.OnConversationIndexChange += AfterFirstTalkToDoctor;
			
		}

		public void AfterFirstTalkToDoctor() {
			doctorChangeDialogueEvent.OnConversationIndexChange -= AfterFirstTalkToDoctor;
			door2.SetActive(true);
			QuestController.Instance.QuestEnd(talkToDoctorMission);
		}

		public void BeforeWaterQuest() {
			// The first sink use after this ends drinkWater and removes the subscription.
			sink.OnSinkUse += AfterWaterQuest;
		}

		public void AfterWaterQuest() {
			sink.OnSinkUse -= AfterWaterQuest;
			QuestController.Instance.QuestEnd(drinkWater);
		}

		/// <summary>
		/// Does not end any mission. It switches to the post-sleep layout: door1 hidden, doors 2 to
		/// 4 shown, and the before-sleep NPCs replaced by their after-sleep copies.
		/// </summary>
		public void AfterTakeCareOfYourself() {
			door1.SetActive(false);
			door2.SetActive(true);
			door3.SetActive(true);
			door4.SetActive(true);
			governorNpcBeforeSleep.SetActive(false);
			doctorNpcBeforeSleep.SetActive(false);
			governorNpcAfterSleep.SetActive(true);
			doctorNpcAfterSleep.SetActive(true);
		}

		public void BeforeFirstSleepQuest() {
			// questForceWakeUp on the bed stays true only while this quest waits for the player to
			// wake up.
			bedScript.questForceWakeUp = true;
			PlayerDayCycle.Instance.OnWakeUpAction += AfterFirstSleepQuest;
		}

		public void AfterFirstSleepQuest() {
			bedScript.questForceWakeUp = false;
			PlayerDayCycle.Instance.OnWakeUpAction -= AfterFirstSleepQuest;
			// The flag and subscription are cleared on the first wake-up, but the mission ends
			// only when CheckCanSetEnd allows it. If it does not, nothing listens for a later
			// wake-up.
			if (QuestController.Instance.CheckCanSetEnd(sleepMission)) {
				QuestController.Instance.QuestEnd(sleepMission);
			}
		}

		public void BeforeFlushMission() {
			toilet.OnFlush += AfterFlushMission;
		}

		public void AfterFlushMission() {
			toilet.OnFlush -= AfterFlushMission;
			QuestController.Instance.QuestEnd(flushTheToilet);		
		}

		public void BeforeProcessFertelizer() {
			// processQuestIsActive marks the Fertelizer as serving this quest until
			// AfterProcessFertilizer clears it.
			fertelizer.processQuestIsActive = true;
			fertelizer.OnWasteTankProcess += AfterProcessFertilizer;
		}

		public void AfterProcessFertilizer() {
			fertelizer.processQuestIsActive = false;
			fertelizer.OnWasteTankProcess -= AfterProcessFertilizer;
			QuestController.Instance.QuestEnd(processFertilizer);
		}

		public void BeforeSecondTalkToGovernorTime() {
			governorChangeDialogueSecondEvent.OnConversationIndexChange += AfterSecondTalkToGovernor;
			// Selects index 2 on the governor's DialogueController for this talk.
			goverorDialogueController.dialogue_index = 2;
		}

		public void AfterSecondTalkToGovernor() {
			governorChangeDialogueSecondEvent.OnConversationIndexChange -= AfterSecondTalkToGovernor;
			QuestController.Instance.QuestEnd(talkToGovernorSecondMission);
		}

		public void BeforeSecondTalkToDoctor() {
			doctorChangeDialogueSecondEvent.OnConversationIndexChange += AfterSecondTalkToDoctor;

		}

		public void AfterSecondTalkToDoctor() {
			doctorChangeDialogueSecondEvent.OnConversationIndexChange -= AfterSecondTalkToDoctor;
			QuestController.Instance.QuestEnd(talkToDoctorSecondMission);
		}

		public void BeforeRepairFuse() {
			// A random fuse is damaged first so there is something to repair; FusesFixed then ends
			// the mission.
			fuseBox.DemageRandomFuse();
			fuseBox.FusesFixed += AfterRepairFuse;
		}

		public void AfterRepairFuse() {
			QuestController.Instance.QuestEnd(changeFusesMission);
		}

		public void BeforeFixScrubber() {
			// Puts the scrubber into its quest state before waiting for OnRepair.
			scrubber.SetScrubberForTheQuest();
			scrubber.OnRepair += AfterFixScrubber;
		}

		public void AfterFixScrubber() {
			scrubber.OnRepair -= AfterFixScrubber;
			QuestController.Instance.QuestEnd(fixSrubber);
		}

		public void BeforeProcessFoodQuest() {
			foodProcessingUnit.OnFoodCreate += MiddleProcessQuest;
		}

		/// <summary>
		/// Adapts OnFoodCreate's int argument to the parameterless AfterProcessFoodQuest; the value
		/// is ignored.
		/// </summary>
		private void MiddleProcessQuest(int value) {
			AfterProcessFoodQuest();
		}

		public void AfterProcessFoodQuest() {
			QuestController.Instance.QuestEnd(processFood);
		}

		public void BeforeWatchNews() {
			cafeteriaTV.OnNewsWatch += AfterWatchNews;
		}

		public void AfterWatchNews() {
			QuestController.Instance.QuestEnd(watchNews);
		}

		/// <summary>
		/// Starts a mission here instead of ending one.
		/// </summary>
		public void StartBingoQuest1Doctor() {
			QuestController.Instance.StartMission(bingoQuest1Doctor);
		}

		public void BeforeConversationWithRandom() {
			// Index 1 on Maximilian's controller for this talk.
			maximilianController.dialogue_index = 1;
			maximilianConversationEvent.OnConversationIndexChange += AfterConversationWithRandom;
		}

		public void AfterConversationWithRandom() {
			maximilianConversationEvent.OnConversationIndexChange -= AfterConversationWithRandom;
			QuestController.Instance.QuestEnd(bb1TalkToRandom);
		}

		public void BeforeFirstTalkWithBotanic() {
			// Index 4 for the first botanic talk; BeforeSecondTalkWithBotanic switches it to 5.
			botanicController.dialogue_index = 4;
			botanicConversationEvent.OnConversationIndexChange += AfterFirstTalkWithBotanic;
		}

		public void AfterFirstTalkWithBotanic() {
			botanicConversationEvent.OnConversationIndexChange -= AfterFirstTalkWithBotanic;
			QuestController.Instance.QuestEnd(bb2TalkToBotanic);
		}

		public void BeforeProcessSilicon() {
			// botanicBingoIsActive on the Fertelizer stays set only while silicon processing is
			// awaited.
			fertelizer.botanicBingoIsActive = true;
			fertelizer.OnSiliconeProcess += AfterProcessSilicon;
		}

		public void AfterProcessSilicon() {
			fertelizer.botanicBingoIsActive = false;
			fertelizer.OnSiliconeProcess -= AfterProcessSilicon;
			QuestController.Instance.QuestEnd(bb3ProcessSilicon);
		}

		public void BeforeSecondTalkWithBotanic() {
			botanicController.dialogue_index = 5;
			botanicConversationEvent.OnConversationIndexChange += AfterSecondTalkWithBotanic;
		}

		public void AfterSecondTalkWithBotanic() {
			botanicConversationEvent.OnConversationIndexChange -= AfterSecondTalkWithBotanic;
			QuestController.Instance.QuestEnd(bb4TalkToBotanic);
		}

		public void BeforeSoil10() {

		}
		
		public void AfterSoil10() {
		}

		public void BeforePumpkins() {
			
		}
		
		public void AfterPumpkins() {
			
		}

		public void BeforeScreenValues() {
			
		}

		public void AfterScreenValues() {
			
		}

		public void BeforeThirdTalkWithBotanic() {
			// Unlike the first two botanic talks, no dialogue_index is set here, so the
			// conversation used is whatever index the controller already holds.
			botanicConversationEvent.OnConversationIndexChange += AfterThirdTalkWithBotanic;
		}

		public void AfterThirdTalkWithBotanic() {
			botanicConversationEvent.OnConversationIndexChange -= AfterThirdTalkWithBotanic;
			QuestController.Instance.QuestEnd(bb8TalkToBotanic);
		}

        public void OnBlendFinished()
        {
			
        }
    }
}

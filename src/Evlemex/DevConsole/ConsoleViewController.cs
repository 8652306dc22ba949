/*
 * Connects the developer console view to command execution and holds the console's cheat commands.
 * ConsoleViewInput forwards typed text here: each edit produces a prediction from the first word,
 * and finishing an edit splits the line into a lowercased command name plus arguments for
 * commandsExecutor. Each executed line is appended to previousCommands, and
 * TryChangeSelectedPreviousCommand steps through that history. Awake must run before any panel
 * toggle, because it creates the panel objects those toggles flip. Methods under the Cheat
 * attribute are the commands themselves: they toggle debug objects, move the player and rover, and
 * change stats, weather and intro state.
 */
using Evlemex.OccupyMars.Utils.Keys;
using Evlemex.OccupyMars.Utils.ObsoleteScripts;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WBench;
using DG.Tweening;
using Evlemex.OccupyMars.UI.Notification;
using Cinemachine;

namespace Evlemex.DevConsole {
    [Cheatable(true)]
    public class ConsoleViewController : SerializedMonoBehaviour, IConsoleViewController, IConsoleViewInputListener, IDeveloperConsoleFacade {
        /// <summary>
        /// Colours used by Log for the type label. Only these four LogType values have entries, so
        /// logging any other value makes the dictionary indexer throw.
        /// </summary>
        [SerializeField]
        private Dictionary<LogType, Color> logColors = new Dictionary<LogType, Color> {
            { LogType.WARNING, Color.yellow },
            { LogType.ERROR, Color.red },
            { LogType.INFO, Color.white },
            { LogType.DEBUG, Color.blue }
        };

        [SerializeField]
        private IConsoleView consoleView;
        [SerializeField]
        private ICommandsExecutor commandsExecutor;

        [SerializeField]
        private GameObject raycastCheats, FPS, frontItemFullNameDisplayer, explosion, questDebuger, snowLake;
        [SerializeField]
        private Transform lakePlayerPosition, lakeRoverPosition, lakePosition;

        /// <summary>
        /// Lake instance created by TeleportFrozenLake; while it is non-null, further frozen lake
        /// teleports do nothing.
        /// </summary>
        private GameObject spawnSnowLake;
        private GameObject addingPanel;
        private GameObject roverParametersPanel;
        private GameObject questCheatPanel;
        private GameObject roomCheatPanel;

        /// <summary>
        /// History cursor; Execute sets it to previousCommands.Count, one past the newest entry,
        /// which means no history entry is selected.
        /// </summary>
        private int selectedPreviousCommandIndex;
        private List<string> previousCommands;

        /// <summary>
        /// True only when this object and all its parents are active.
        /// </summary>
        public bool Enabled => gameObject.activeInHierarchy;

        /// <summary>
        /// Instantiates the four panels under the scene root so that they sit outside the console
        /// hierarchy. Three of them start hidden; questCheatPanel keeps whatever active state its
        /// prefab has.
        /// </summary>
        private void Awake()
        {
            addingPanel = Instantiate(Resources.Load<GameObject>("DevConsole/AddingPanel"), transform.root);
            roomCheatPanel = Instantiate(Resources.Load<GameObject>("DevConsole/RoomCheatPanel"), transform.root);
            roverParametersPanel = Instantiate(Resources.Load<GameObject>("DevConsole/RoverParametersPanel"), transform.root);
            questCheatPanel = Instantiate(Resources.Load<GameObject>("DevConsole/QuestCheatPanel"), transform.root);

            addingPanel.SetActive(false);
            roverParametersPanel.SetActive(false);
            roomCheatPanel.SetActive(false);

            previousCommands = new List<string>();
        }

        public void Show() {
            consoleView.Show();
            Select();
        }

        /// <summary>
        /// Passes an empty prediction to the view and inserts it before hiding. Clearing the
        /// EventSystem selection takes focus away from the console's input.
        /// </summary>
        public void Hide() {
            consoleView.PredictCommand(string.Empty);
            consoleView.InsertPrediction();
            consoleView.Hide();

            if (EventSystem.current != null) {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public void Log(LogType type, string message) {
            // Produces for example "<color=#...>WARNING</color>: text", with the hex code taken
            // from logColors and the label taken from the enum name.
            message = string.Format("<color=#{0}>{1}</color>: {2}", ColorUtility.ToHtmlStringRGB(logColors[type]), type, message);

            consoleView.Log(message);
        }

        /// <summary>
        /// Only the first space-separated word is lowercased and passed on for a prediction, so
        /// arguments typed after it have no effect. A null result from the executor is shown as an
        /// empty prediction.
        /// </summary>
        public void PredictCommand(string prediction) {
            if (string.IsNullOrEmpty(prediction)) {
                consoleView.PredictCommand(string.Empty);
                return;
            }

            string[] parsed = prediction.Split(' ');
            prediction = commandsExecutor.PredictCommand(parsed[0].ToLower()) ?? string.Empty;
            
            consoleView.PredictCommand(prediction);
        }

        /// <summary>
        /// With 3 stored commands the cursor starts at 3 after an Execute. A dir of -1 moves it to
        /// 2, puts the third command into the input and returns true; a dir of +1 from 2 returns to
        /// 3, clears the input and returns false. A dir of -1 at 0 is clamped to 0 and shows the
        /// first command again.
        /// </summary>
        public bool TryChangeSelectedPreviousCommand(int dir)
        {
            selectedPreviousCommandIndex += dir;

            selectedPreviousCommandIndex = Mathf.Clamp(selectedPreviousCommandIndex, 0, previousCommands.Count);

            if(selectedPreviousCommandIndex >= 0 && selectedPreviousCommandIndex < previousCommands.Count)
            {
                consoleView.PredictCommand(previousCommands[selectedPreviousCommandIndex]);
                consoleView.InsertPrediction();
                return true;
            } 
            else if(selectedPreviousCommandIndex >= previousCommands.Count)
            {
                consoleView.ClearInputField();
            }

            return false;
        }

        public void InsertPrediction() {
            consoleView.InsertPrediction();
        }

        public void ClearInputField() {
            consoleView.ClearInputField();
        }

        /// <summary>
        /// Null or empty input is ignored and is not added to history. "Teleport 1 2 3" runs
        /// "teleport" with arguments ["1","2","3"]. The split is on single spaces, so a double
        /// space produces an empty argument. The raw line, with its original case, is stored in
        /// history.
        /// </summary>
        public void Execute(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            List<string> commands = value.Split(' ').ToList();
            commands[0] = commands[0].ToLower();

            if (commands.Count == 1)
            {
                commandsExecutor.Execute(commands[0], new string[0] { });
            }
            else
            {
                string commandName = commands[0];
                commands.RemoveAt(0);

                commandsExecutor.Execute(commandName, commands.ToArray());
            }

            previousCommands.Add(value);
            // Resets the history cursor so that the next step of -1 selects this newest line.
            selectedPreviousCommandIndex = previousCommands.Count;
        }

        public void Select() {
            consoleView.Select();
        }

        #region Commands

        /// <summary>
        /// In each Cheat attribute the first string is a description and the second is a category.
        /// Any further strings describe the method's parameters in order, as in Teleport.
        /// </summary>
        [Cheat("show or hide FPS Counter", "Debug")]
        private void ToggleFPSCounter() {
            FPS.SetActive(!FPS.activeSelf);
        }

        [Cheat("show or hide Quest Debugger", "Debug")]
        private void ToggleQuestDebugger() {
            questDebuger.SetActive(!questDebuger.activeSelf);
        }

        [Cheat("show or hide Rover params panel", "Debug")]
        private void ToggleRoverParamsPanel()
        {
            roverParametersPanel.SetActive(!roverParametersPanel.activeSelf);
        }

        [Cheat("show or hide Adding Panel", "Debug")]
        private void ToggleAddingPanel()
        {
            addingPanel.SetActive(!addingPanel.activeSelf);
            // Each object is flipped on its own, so if the two ever differ in state they stay out
            // of step.
            frontItemFullNameDisplayer.SetActive(!frontItemFullNameDisplayer.activeSelf);
        }

        [Cheat("show or hide Room Panel", "Debug")]
        private void ToggleRoomCheatPanel()
        {
            roomCheatPanel.SetActive(!roomCheatPanel.activeSelf);
        }

        [Cheat("show or hide Quest Cheat Panel", "Debug")]
        private void ToggleQuestCheatPanel()
        {
            questCheatPanel.SetActive(!questCheatPanel.activeSelf);
        }

        [Cheat("spawns explosion at player position", "Debug")]
        private void Explode() {
            if (explosion != null)
            {
                var spawned = Instantiate(explosion);
                spawned.transform.position = GameController.LocalPlayer.transform.position;
            }
        }

        [Cheat("teleports player to given position", "Debug", "x coordinate", "y coordinate", "z coordinate")]
        private void Teleport(float x, float y, float z) {
            Debug.Log("TELEPORT");
            Debug.Log(new Vector3(x + GameControllerSecond.Instance.MapMagicObject.transform.position.x, y + GameControllerSecond.Instance.MapMagicObject.transform.position.y, z + GameControllerSecond.Instance.MapMagicObject.transform.position.z));

            GameController.LocalPlayer.transform.position = new Vector3(x + GameControllerSecond.Instance.MapMagicObject.transform.position.x, y + GameControllerSecond.Instance.MapMagicObject.transform.position.y, z + GameControllerSecond.Instance.MapMagicObject.transform.position.z);
        }

        [Cheat("teleports player to Olympus", "Debug")]
        private void TeleportOlympus()
        {
            // Relies on scene objects found by name. The rover and "tył" are moved only if they
            // are found, and each then copies both position and rotation from its matching marker.
            GameController.LocalPlayer.transform.position = GameObject.Find("PlayerOlympusPos").transform.position;

            GameObject rover = GameObject.Find("Rover (1)");
            if (rover)
            {
                GameObject lastRoverPos = GameObject.Find("RoverOlympusPos");
                rover.transform.position = lastRoverPos.transform.position;
                rover.transform.rotation = lastRoverPos.transform.rotation;
            }

            GameObject roverTyl = GameObject.Find("tył");
            if (roverTyl)
            {
                GameObject lastTylPos = GameObject.Find("RoverTylOlympusPos");
                roverTyl.transform.position = lastTylPos.transform.position;
                roverTyl.transform.rotation = lastTylPos.transform.rotation;
            }
        }

        [Cheat("teleports player to Frozen Lake", "Events")]
        private void TeleportFrozenLake()
        {
            // Runs only when a lake prefab is assigned and no lake from an earlier call is still
            // referenced.
            if (snowLake && spawnSnowLake == null)
            {
                spawnSnowLake = UnityEngine.Object.Instantiate(snowLake);
                spawnSnowLake.transform.position = lakePosition.position;
                spawnSnowLake.transform.localScale = new Vector3(25, 25, 25);

                GameObject LastRover = CrainManipulation.Instance._roverEnabler.transform.parent.gameObject;
                GameObject LastTyl = CrainManipulation.Instance._roverEnabler.tyl;
                // The rover-to-tyl difference is taken before the rover moves, and tyl is then
                // placed against the rover's new position using it.
                Vector3 LastTylPosition = LastRover.transform.position - LastTyl.transform.position;
                LastRover.transform.position = lakeRoverPosition.position;
                LastRover.transform.rotation = lakeRoverPosition.rotation;
                LastTyl.transform.position = LastRover.transform.position + LastTylPosition;
                LastTyl.transform.rotation = LastRover.transform.rotation;

                CrainManipulation.Instance._roverEnabler.OnStrat();
                // The player is moved inside the coroutine rather than here, after one frame has
                // passed.
                StartCoroutine(WaitForMapMagic());
            }
        }

        /// <summary>
        /// Stores the player's gravity and sets it to zero, then moves the player and waits while
        /// MapMagic generates terrain, so the player cannot fall before ground exists. It then
        /// restores the stored gravity and schedules the lake's destruction after 10 seconds. The
        /// reference is cleared at once, so TeleportFrozenLake can run again before that
        /// destruction happens.
        /// </summary>
        private System.Collections.IEnumerator WaitForMapMagic()
        {
            yield return null;
            float lastGravity = GameController.LocalPlayer.GetComponent<CCDrivenController>().m_Gravity;
            GameController.LocalPlayer.GetComponent<CCDrivenController>().m_Gravity = 0;
            GameController.LocalPlayer.transform.position = lakePlayerPosition.position;

            while (GameControllerSecond.Instance.MapMagicObject.IsGenerating())
            {
                yield return null;
            }

            GameController.LocalPlayer.GetComponent<CCDrivenController>().m_Gravity = lastGravity;
            Destroy(spawnSnowLake.gameObject, 10);
            spawnSnowLake = null;
        }

        [Cheat("breaks WorkBench boards", "Debug")]
        private void BreakWorkbenchBoards()
        {
            // Every object tagged "Workbench" is expected to carry a WorkbenchTable component.
            GameObject[] workbenches = GameObject.FindGameObjectsWithTag("Workbench");

            foreach (var workbench in workbenches)
            {
                workbench.GetComponent<WorkbenchTable>().BreakCurrentBoard();
            }
        }

        [Cheat("adds given amount to all player stats", "Player", "amount to add")]
        private void AddPlayerStats(float amount)
        {
            // Oxygen, thirst, hunger and health are each raised by amount, while energy is set to
            // amount rather than raised by it. Health goes through ChangeHealth with the
            // Intentional damage type.
            PlayerOxygenUsage.Instance.AddOxygetToItem(amount);

            var handler = GameController.LocalPlayer;
            handler.Thirst.Set(handler.Thirst.Get() + amount);
            handler.Hunger.Set(handler.Hunger.Get() + amount);
            handler.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(amount), EntityEventHandler.DamageType.Intentional);
            handler.GetComponent<PlayerAndSuitParams>().energy.Set(amount);
        }

        [Cheat("destroys rover", "Debug")]
        private void DestroyRover()
        {
            // Applies a health change of -4000 to the vehicle's UnitVitals with the Natural damage
            // type.
            CrainManipulation.Instance.vehicleCont.GetComponent<UnitVitals>().Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-4000), EntityEventHandler.DamageType.Natural, true);
        }

        [Cheat("toggles raycast cheats; Hold BackQuote key (or Tilde Key) and press one of keys listed below\n" +
            "F1 - quick build or grow plant\n" +
            "F2 - fill water device to full\n" +
            "F3 - fill crusher\n" +
            "F4 - fill RoverBucket\n" +
            "F7 - enables cursor while holding (Backquote or tilde not required)\n" +
            "F9 - creates explosion at player position, the longer key is pressed the biggest explosion will be\n" +
            "F10 - explodes last explosion\n" +
            "F11/F12 - toggle chirstmass lights mode\n" +
            "P - adds 10 to playerstats",
            "Debug")]
        private void ToggleBuildCheats() {
            raycastCheats.SetActive(!raycastCheats.activeSelf);
        }

        [Cheat("toggles building locked buildings", "Debug")]
        private void ToggleBuildingLockedBuildings() {
            GameControllerSecond.Instance.testerHelperCanBuildLockedBuilding = !GameControllerSecond.Instance.testerHelperCanBuildLockedBuilding;
        }

        [Cheat("lays player down", "Debug")]
        private void LayDown() {
            var animator = PlayerAnimatorController.Instance.animator;
            // Flips the LAYING flag and then reads its new value to choose the camera pose.
            animator.SetBool(Keys.PlayerAnimatorKeys.LAYING, !animator.GetBool(Keys.PlayerAnimatorKeys.LAYING));

            if (animator.GetBool(Keys.PlayerAnimatorKeys.LAYING))
            {
                // Over 1 second the camera tweens to an offset facing backwards; when the player
                // stands up, the else branch tweens it back to the zero local position and
                // rotation.
                Camera.main.transform.DOLocalMove(new Vector3(0, -1.76f, 5), 1f, false);
                Camera.main.transform.DOLocalRotate(new Vector3(0, -180, 0), 1f, RotateMode.FastBeyond360);
            }
            else
            {
                Camera.main.transform.DOLocalMove(new Vector3(0, 0, 0), 1f, false);
                Camera.main.transform.DOLocalRotate(new Vector3(0, 0, 0), 1f, RotateMode.FastBeyond360);

            }
            // Passes null to ChangeEquippedItem whenever the pose toggles.
            animator.transform.root.GetComponent<PlayerEventHandler>().ChangeEquippedItem.Try(null);
        }

        [Cheat("sets day length to given value (default 24)", "Weather", "new length of day clamped to (0, 24)")]
        private void SetDayLength(int length) {
            // For example, 30 becomes 24 and -5 becomes 0.
            GameControllerSecond.unistorm.DayLength = Mathf.Clamp(length, 0, 24);
        }

        [Cheat("sets night length to given value (default 10)", "Weather", "new length of night clamped to (0, 12)")]
        private void SetNightLength(int length) {
            GameControllerSecond.unistorm.NightLength = Mathf.Clamp(length, 0, 12);
        }

        [Cheat("sets night length to given value", "Weather", "value to be divided by")]
        private void SpeedUpDay(int divisor) {
            // Both lengths are divided by the same value, so a divisor of 2 halves both day and
            // night.
            GameControllerSecond.unistorm.DayLength /= divisor;
            GameControllerSecond.unistorm.NightLength /= divisor;
        }

        [Cheat("loads intro", "Intro", "load intro with cutscene or instant")]
        private void LoadIntro(bool instant) {
            // Without the instant flag, the timeline is prepared and the intro cutscene starts;
            // with it, DataManager loads the intro base directly.
            if(!instant)
            {
                TimelineActivator.instance.PrepareForCutscene();
                GameControllerSecond.CutscenesDirectors.StartIntro();
                return;
            }

            DataManager.Instance.LoadIntroBaseInstantly();
        }


        #endregion
    }
}

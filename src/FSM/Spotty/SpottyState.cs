/*
 * Base for every Spotty behaviour state. It holds the robot being driven and the settings each
 * subclass fills in: display names, power drawn per update and whether charging is allowed.
 * Entering cancels pending animations and announces the state. Each update drops unreachable
 * targets other than the player, unplugs the cable when charging is not allowed and drains the
 * battery, passing on any state type the battery update returns. The protected helpers post a
 * console message and return the next state's type: FollowPlayer for all of them except
 * NoFreePlugs, which returns the previous state.
 */
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace FSM.Spotty
{
    public class SpottyState : BaseState
    {
        protected SpottyAI spottyAI;
        protected Button taskButton;
        /// <summary>
        /// Passed to UpdateBatteryLevel on every enabled update.
        /// </summary>
        protected float powerConsumption;
        protected string stateDisplayName;
        protected string taskDisplayName;

        /// <summary>
        /// Refreshed only while a target exists, so with no target it keeps its last value.
        /// </summary>
        protected bool isPathReachable;
        /// <summary>
        /// When false, every update unplugs a connected cable.
        /// </summary>
        protected bool isCanRecharge;

        public Button TaskButton { set => taskButton = value; }
        public string TaskDisplayName => taskDisplayName;

        public SpottyState(SpottyAI spottyAI) : base(spottyAI.gameObject)
        {
            this.spottyAI = spottyAI;
        }
        public override void OnStateEnter()
        {
            spottyAI.CancelAnimationCall();
            // The panel update is skipped when no RobotType is attached.
            if (spottyAI.RobotType)
            {
                UpdateTaskInRobotPanel();
            }
        }

        public override System.Type LogicUpdate()
        {
            // A disabled Spotty neither checks paths nor drains its battery.
            if (!spottyAI.IsSpottyEnabled)
                return null;

            if (spottyAI.STC.Target != null)
            {
                isPathReachable = spottyAI.STC.IsTargetReachable;

                // The player is exempt, so following never loses its target when the path to the
                // player is blocked.
                if (!isPathReachable && spottyAI.STC.Target != spottyAI.Player)
                {
                    spottyAI.STC.SetTarget(null, false);
                }
            }

            if (!isCanRecharge && spottyAI.ConnectedCable)
            {
                spottyAI.DisconnectCable();
            }

            // A non-null type here asks the state machine to switch, and the subclasses return it
            // before running their own logic.
            return spottyAI.UpdateBatteryLevel(powerConsumption);
        }

        public override void OnStateExit()
        {
        }

        public void UpdateTaskInRobotPanel()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=yellow>{stateDisplayName}</color>");
            spottyAI.RobotType.SetTaskName(stateDisplayName);
            
            Debug.LogError("Task button null check. Robot task buttons UI is not updated.");
        }
        /// <summary>
        /// This and the helpers below post a red message prefixed with the robot's name and return
        /// FollowPlayer's type for the caller to hand back.
        /// </summary>
        protected System.Type FullInventory()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.FullInventory)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        protected System.Type NoShredderFound()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyNoShredderFound)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        protected System.Type NoItemsFound()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyNoItemsFound)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        protected System.Type NoTerrainFound()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyNoTerrain)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        protected System.Type NoRoverFound()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyNoRoverFound)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        protected System.Type RoverIsMoving()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyRoverIsMoving)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }
        protected System.Type InvalidPath()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyWrongPath)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        /// <summary>
        /// A green message that includes the item's name and the amount received.
        /// </summary>
        protected System.Type ItemReceived(ItemData itemData, int amount)
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=green>{Language.Get(KeyTranslation.SpottyItemReceived)}: {Language.Get(itemData.TranslationName)} {amount}</color>");
            return spottyAI.FollowPlayer.GetType();
        }
        /// <summary>
        /// Like ItemReceived, but the message gives no amount.
        /// </summary>
        protected System.Type MineralFound(ItemData itemData)
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=green>{Language.Get(KeyTranslation.SpottyItemReceived)}: {Language.Get(itemData.TranslationName)}</color>");
            return spottyAI.FollowPlayer.GetType();
        }

        /// <summary>
        /// Returns to whatever state was active before recharging instead of following the player.
        /// </summary>
        protected System.Type NoFreePlugs()
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{spottyAI.RobotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyNoFreePlugs)}</color>");
            return this.FSM.PreviousState.GetType();
        }
    }
}

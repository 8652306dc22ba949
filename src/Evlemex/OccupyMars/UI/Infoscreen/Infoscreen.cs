/*
 * Drives the help overlay every frame from the help input. While help is held, it opens the panel
 * once, fades it in and updates the knowledge and tip panels from the local player's raycast and
 * the latest tip. Opening refreshes the movement tip, prepares the quest panel and subscribes to
 * controller changes. When help is released, the panel fades out. At alpha 0 it is deactivated and
 * unsubscribed, so the handler stays subscribed only while the panel is active.
 */
using Evlemex.OccupyMars.Power;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI.Tips;
using Rewired;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.Infoscreen
{
    public class Infoscreen : MonoBehaviour
    {
        /// <summary>
        /// Used as a rate: alpha changes by deltaTime times fadeTime each frame, so 5 gives a full
        /// fade in about 0.2 seconds.
        /// </summary>
        [SerializeField] private float fadeTime = 5f;
        [SerializeField] private CanvasGroup panelGroup;
        [SerializeField] private InfoGroupQuests questPanel;
        [SerializeField] private InfoGroupKnowledge knowledgePanel;
        [SerializeField] private InfoGroupTips tipsPanel;

        private void OnControllerLastUseChange(Controller controller)
        {
            // Called by PadDetector when the last-used controller changes while the panel is open.
            MovmentInfo.Instance.RefreshTip();
        }

        private void Update()
        {
            if (GameControllerSecond.RewiredInput.inputVarDefault.help)
            {
                // These steps run only on a frame where the panel is inactive, so the handler is
                // added once per opening.
                if (!panelGroup.gameObject.activeSelf)
                {
                    MovmentInfo.Instance.RefreshTip();
                    questPanel.Prepare();
                    panelGroup.gameObject.SetActive(true);
                    PadDetector.Instance.OnControllerLastUseChange += OnControllerLastUseChange;
                }

                if (panelGroup.alpha < 1)
                {
                    panelGroup.alpha += Time.deltaTime * fadeTime;
                }

                RaycastData rayObject = GameController.LocalPlayer.RaycastData.Get();
                // While an examinable object is hit, the knowledge panel is prepared and shown
                // again every frame; any other hit or no hit hides it.
                if (rayObject)
                {
                    if (rayObject.ObjectIsExaminable)
                    {
                        knowledgePanel.Prepare(rayObject.GameObject.transform);
                        knowledgePanel.Show();
                    }
                    else
                    {
                        knowledgePanel.Hide();
                    }
                }
                else
                {
                    knowledgePanel.Hide();
                }

                // The tips panel follows TipsController's last tip each frame and hides when there
                // is none.
                if (TipsController.Instance.lastTips != null)
                {
                    tipsPanel.Show(TipsController.Instance.lastTips);
                }
                else
                {
                    tipsPanel.Hide();
                }
            }
            else
            {
                if (panelGroup.alpha > 0)
                {
                    panelGroup.alpha -= Time.deltaTime * fadeTime;
                }
                else
                {
                    if (panelGroup.gameObject.activeSelf)
                    {
                        panelGroup.gameObject.SetActive(false);
                        PadDetector.Instance.OnControllerLastUseChange -= OnControllerLastUseChange;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Removing the handler here covers an object destroyed while the panel is still open.
            PadDetector.Instance.OnControllerLastUseChange -= OnControllerLastUseChange;
        }
    }
}

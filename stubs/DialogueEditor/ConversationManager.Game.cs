// Stand-in for the game's additions to the Dialogue Editor asset's ConversationManager (namespace DialogueEditor): the talking NPC, the dialogue panel and raycaster the monitor opens, and the way back to the monitor. Needs UnityEngine.UI and the game's Monitor2, ChangePanel, NPC_AnimatorController.
using UnityEngine.UI;

namespace DialogueEditor
{
    public partial class ConversationManager
    {
        public NPC_AnimatorController currentNPC;
        public DummyAI.DummyAnimationController currentNPC_old;
        public Evlemex.OccupyMars.UI.ChangePanel.ChangePanel ChangePanel;
        public GraphicRaycaster GraphicRaycaster;

        Monitor2 m_monitor;

        /// <summary>The monitor the conversation was opened from.</summary>
        public void SetReferences(Monitor2 monitor)
        {
            m_monitor = monitor;
        }

        /// <summary>Leaves the monitor the conversation was opened from.</summary>
        public void BackOnMonitor2()
        {
            if (m_monitor != null)
                m_monitor.back();
        }

        partial void TurnOffGameUI()
        {
            if (ChangePanel != null)
                ChangePanel.Disable(true);
        }
    }
}

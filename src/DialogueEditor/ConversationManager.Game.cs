// The game's own part of the Dialogue Editor asset's ConversationManager (namespace DialogueEditor; the asset's part is a stand-in in stubs/DialogueEditor): the dialogue panel a monitor opens and the way back to that monitor.
using Evlemex.OccupyMars.UI.ChangePanel;

namespace DialogueEditor
{
    public partial class ConversationManager
    {
        public ChangePanel ChangePanel;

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

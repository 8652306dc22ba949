// Stand-in for the Dialogue Editor asset's ConversationManager (namespace DialogueEditor): walks a conversation's nodes, running each node's event, waits at nodes with options until the player picks one (player 0's UI actions, as the event system reads them for the panel's buttons), and fires the end event; no dialogue UI is drawn. Needs Rewired.
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace DialogueEditor
{
    public partial class ConversationManager : MonoBehaviour
    {
        public delegate void ConversationStartEvent();
        public delegate void ConversationEndEvent();

        public static ConversationStartEvent OnConversationStarted;
        public static ConversationEndEvent OnConversationEnded;

        public static ConversationManager Instance;

        /// <summary>The NPC the game has talking (its animator controller, new or old kind).</summary>
        public MonoBehaviour currentNPC;
        public MonoBehaviour currentNPC_old;

        SpeechNode m_current;
        int m_selectedOption;
        float m_lastVertical;

        public bool IsConversationActive { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>The panel's answers: a push of UIVertical moves the selection one answer (down: the next), UISubmit presses the selected one.</summary>
        private void Update()
        {
            var player = ReInput.players.GetPlayer(0);
            float vertical = player.GetAxis("UIVertical");
            bool pushed = vertical != 0f && m_lastVertical == 0f;
            m_lastVertical = vertical;
            if (!IsConversationActive || m_current == null || m_current.Options.Count == 0)
                return;
            if (pushed)
                m_selectedOption = Mathf.Clamp(m_selectedOption + (vertical < 0f ? 1 : -1), 0, m_current.Options.Count - 1);
            if (!player.GetButtonDown("UISubmit"))
                return;
            var node = m_current;
            var option = node.Options[m_selectedOption];
            option.Event?.Invoke();
            if (IsConversationActive && m_current == node)
                Walk(option.Speech);
        }

        public void StartConversation(NPCConversation conversation)
        {
            IsConversationActive = true;
            m_current = null;
            OnConversationStarted?.Invoke();
            Walk(conversation != null ? conversation.Root : null);
        }

        public void EndConversation()
        {
            if (!IsConversationActive)
                return;
            IsConversationActive = false;
            m_current = null;
            OnConversationEnded?.Invoke();
        }

        public void TurnOffUI()
        {
            TurnOffGameUI();
        }

        partial void TurnOffGameUI();

        /// <summary>Enters speech nodes one after another until one offers options or the conversation runs out.</summary>
        void Walk(SpeechNode node)
        {
            var seen = new HashSet<SpeechNode>();
            while (true)
            {
                if (node == null)
                {
                    EndConversation();
                    return;
                }
                if (!seen.Add(node))
                    return;
                m_current = node;
                m_selectedOption = 0;
                node.Event?.Invoke();
                if (!IsConversationActive || m_current != node)
                    return;
                if (node.Options.Count > 0)
                    return;
                node = node.Speech;
            }
        }
    }
}

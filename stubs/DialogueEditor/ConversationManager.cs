// Stand-in for the Dialogue Editor asset's ConversationManager (namespace DialogueEditor): walks a conversation's nodes, running each node's event, waits at nodes with options, and fires the end event; no dialogue UI is drawn.
using System.Collections.Generic;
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

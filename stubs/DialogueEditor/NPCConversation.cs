// Stand-in for the Dialogue Editor asset (namespace DialogueEditor): a conversation is a graph of speech and option nodes, each with an event, held on an NPCConversation component.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DialogueEditor
{
    public abstract class ConversationNode
    {
        public string Text;
        /// <summary>Runs when the conversation reaches this node.</summary>
        public UnityEvent Event = new UnityEvent();
    }

    /// <summary>A line said by the NPC. With options the conversation waits for one to be pressed; without, it goes on to Speech, and ends where Speech is null.</summary>
    public class SpeechNode : ConversationNode
    {
        public string Name;
        public List<OptionNode> Options = new List<OptionNode>();
        public SpeechNode Speech;
    }

    /// <summary>An answer the player can pick; it leads to Speech, or ends the conversation where that is null.</summary>
    public class OptionNode : ConversationNode
    {
        public SpeechNode Speech;
    }

    public class NPCConversation : MonoBehaviour
    {
        /// <summary>The node the conversation starts at.</summary>
        public SpeechNode Root;
    }
}

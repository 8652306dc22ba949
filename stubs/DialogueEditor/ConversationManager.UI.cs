// Stand-in for the game's additions to the Dialogue Editor asset's ConversationManager (namespace DialogueEditor): the dialogue canvas's raycaster, which a monitor switches on. Needs UnityEngine.UI.
using UnityEngine.UI;

namespace DialogueEditor
{
    public partial class ConversationManager
    {
        public GraphicRaycaster GraphicRaycaster;
    }
}

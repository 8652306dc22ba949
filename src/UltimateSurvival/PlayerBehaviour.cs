using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// A component of the player; Player is the player's event hub on the same object or above it.
    /// </summary>
    public class PlayerBehaviour : MonoBehaviour
    {
        private PlayerEventHandler m_Player;

        public PlayerEventHandler Player
        {
            get
            {
                if (m_Player == null)
                {
                    m_Player = GetComponent<PlayerEventHandler>();
                    if (m_Player == null)
                        m_Player = GetComponentInParent<PlayerEventHandler>();
                }
                return m_Player;
            }
        }
    }
}

/*
 * Drives one row of the pre-game player list from a PFEntityKey. Setup must come first: it stores
 * the member and resets the row to a plain, not-ready, non-clickable state. After that,
 * UpdateOwner and UpdateLocalPlayer switch on their marks and SetStatus changes the text. The
 * caller attaches and removes the click handlers itself.
 */
using PlayFab.Multiplayer;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// A PlayFab lobby member's row in the pre-game: its id, ready status, and marks for the owner
    /// and the local player. Only the local player's row takes clicks on its status button.
    /// </summary>
    public class PreGameLobbyPlayer : MonoBehaviour
    {
        [SerializeField] private TMP_Text playerNameText;
        [SerializeField] private TMP_Text statusText;
        [SerializeField] private Button statusButton;
        [SerializeField] private GameObject ownerMark;
        [SerializeField] private GameObject localPlayerMark;

        [SerializeField] private string readyText = "Ready";
        [SerializeField] private string notReadyText = "Not ready";

        public PFEntityKey Member { get; private set; }

        public bool ReadyStatus { get; private set; }

        /// <summary>
        /// Resetting every mark here lets a reused row drop the previous member's owner and local
        /// flags.
        /// </summary>
        public void Setup(PFEntityKey member)
        {
            Member = member;
            playerNameText.text = member.Id;
            ownerMark.SetActive(false);
            localPlayerMark.SetActive(false);
            // Clicks stay off until UpdateLocalPlayer, so other players' rows never toggle a
            // status.
            statusButton.interactable = false;
            SetStatus(false);
        }

        public void UpdateOwner()
        {
            ownerMark.SetActive(true);
        }

        public void UpdateLocalPlayer()
        {
            localPlayerMark.SetActive(true);
            statusButton.interactable = true;
        }

        public void SetStatus(bool readyStatus)
        {
            ReadyStatus = readyStatus;
            // The texts come from the inspector fields, which default to "Ready" and "Not ready".
            statusText.text = readyStatus ? readyText : notReadyText;
        }

        public void AddListenerOnClickPlayerStatusChange(UnityAction call)
        {
            statusButton.onClick.AddListener(call);
        }

        public void RemoveListenerOnClickPlayerStatusChange(UnityAction call)
        {
            statusButton.onClick.RemoveListener(call);
        }
    }
}

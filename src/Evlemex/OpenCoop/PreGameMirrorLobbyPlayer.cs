using Evlemex.OpenCoop.MirrorAsset;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// A Mirror room player's row in the pre-game: its net id and ready status. On the local
    /// player's row the status button flips the player's ready flag.
    /// </summary>
    public class PreGameMirrorLobbyPlayer : MonoBehaviour
    {
        [SerializeField] private TMP_Text playerNameText;
        [SerializeField] private TMP_Text statusText;
        [SerializeField] private Button statusButton;

        [SerializeField] private string readyText = "Ready";
        [SerializeField] private string notReadyText = "Not ready";

        public EvlemexNetworkRoomPlayer RoomPlayer { get; private set; }

        public void Setup(EvlemexNetworkRoomPlayer roomPlayer)
        {
            RoomPlayer = roomPlayer;
            playerNameText.text = "Player " + roomPlayer.netId;
            statusButton.onClick.RemoveListener(OnStatusButton);
            statusButton.interactable = roomPlayer.isLocalPlayer;
            if (roomPlayer.isLocalPlayer)
            {
                statusButton.onClick.AddListener(OnStatusButton);
            }
            SetStatus(roomPlayer.readyToBegin);
        }

        public void SetStatus(bool readyStatus)
        {
            statusText.text = readyStatus ? readyText : notReadyText;
        }

        private void OnStatusButton()
        {
            RoomPlayer.CmdChangeReadyState(!RoomPlayer.readyToBegin);
        }
    }
}

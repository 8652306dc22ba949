using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

/// <summary>
/// The crosshair and the prompts shown beside it. listOfMessages holds one prompt per Message
/// (index 0 is the interact-hand prompt). While the player holds an item the prompts stay hidden.
/// </summary>
public class CrosshairManager : MonoBehaviour
{
    public enum Message
    {
        InteractHand,
        Talk
    }

    /// <summary>The crosshair graphic; shown and hidden as one piece.</summary>
    [Serializable]
    public class CrosshairGraphic
    {
        [SerializeField] private GameObject m_Root;

        public void SetActive(bool active)
        {
            if (m_Root != null)
                m_Root.SetActive(active);
        }

        public bool IsActive()
        {
            return m_Root != null && m_Root.activeSelf;
        }
    }

    public List<MessageForPlayer> listOfMessages = new List<MessageForPlayer>();

    public CrosshairGraphic m_CurrentCrosshair = new CrosshairGraphic();

    /// <summary>Parent of the grab prompts; hidden while the touchscreen is in use.</summary>
    public GameObject m_GrabMessageParent;

    /// <summary>True while the local player has an item equipped.</summary>
    public bool hasEquippedItem;

    private PlayerEventHandler player;

    private void Start()
    {
        player = GameController.LocalPlayer;
        if (player != null)
        {
            player.EquippedItem.AddChangeListener(RefreshCrosshair);
        }
        RefreshCrosshair();
    }

    private void OnDestroy()
    {
        if (player != null)
        {
            player.EquippedItem.RemoveChangeListener(RefreshCrosshair);
        }
    }

    /// <summary>Re-reads whether an item is equipped; with one, every prompt is hidden.</summary>
    public void RefreshCrosshair()
    {
        PlayerEventHandler localPlayer = player != null ? player : GameController.LocalPlayer;
        hasEquippedItem = localPlayer != null && localPlayer.EquippedItem.Get() != null;
        if (hasEquippedItem)
        {
            foreach (MessageForPlayer message in listOfMessages)
            {
                message.Toggle(false, false);
            }
        }
    }
}

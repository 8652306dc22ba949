/*
 * A hub plug socket for oxygen, water or methane. Assigning SubstanceType tints the listed meshes
 * with the matching pipe colour from dataStorage and refreshes the broken effect. Interacting with
 * a free, working socket either attaches the drag cable the local player holds or forwards the
 * interaction to an attached interactable. The cable takes priority. While the player aims at the
 * socket, it shows a prompt with the plug number, the substance and the action, plus the socket's
 * HP on a circle panel. The plug number comes from the socket's position in the parent
 * WaterHubManager plug list.
 */
using OpenCoop.ElecSubsSystem;
using OpenCoop.Game;
using UltimateSurvival;
using UnityEngine;
using Mirror;
using DG.Tweening;
using Sirenix.OdinInspector;
using System;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    public class WaterPlugSocket : BasePlugSocket
    {
        /// <summary>
        /// Renderers whose material receives the substance colour each time SubstanceType is
        /// assigned.
        /// </summary>
        public MeshRenderer[] meshToChangeMat;

        public override SubstanceType SubstanceType
        {
            get => base.SubstanceType;

            // Stores the value in the base first, then picks the colour. Undef gets the neutral
            // pipe colour. Any other value leaves the colours as they are, but the broken effect
            // is still refreshed.
            set
            {
                base.SubstanceType = value;
                switch (value)
                {
                    case SubstanceType.Oxygen:
                        // Renderer.material gives each renderer its own material instance, so the
                        // tint does not spread to other objects that share the material.
                        for (int i = 0; i < meshToChangeMat.Length; i++)
                            meshToChangeMat[i].material.SetColor("_ColorSpecial2", dataStorage.pipeColorO2);
                        break;
                    case SubstanceType.Methane:
                        for (int i = 0; i < meshToChangeMat.Length; i++)
                            meshToChangeMat[i].material.SetColor("_ColorSpecial2", dataStorage.pipeColorCH4);
                        break;
                    case SubstanceType.Water:
                        for (int i = 0; i < meshToChangeMat.Length; i++)
                            meshToChangeMat[i].material.SetColor("_ColorSpecial2", dataStorage.pipeColorH2O);
                        break;
                    case SubstanceType.Undef:
                        for (int i = 0; i < meshToChangeMat.Length; i++)
                            meshToChangeMat[i].material.SetColor("_ColorSpecial2", dataStorage.pipeColorNeutral);
                        break;
                }
                changeBrokenFxSubstance();
            }
        }

        /// <summary>
        /// Searches this object and its parents for the hub. It returns the plug count through
        /// plugsCount and this socket's index in the hub's list, or -1 if the socket is not in it.
        /// </summary>
        public override int getIdInPlugs(ref int plugsCount)
        {
            var panel = GetComponentInParent<WaterHubManager>();
            plugsCount = panel.plugs.Count;
            return panel.plugs.IndexOf(this);
        }

        public override void OnInteract(UltimateSurvival.PlayerEventHandler player)
        {
            // Acts only after the interaction cooldown has passed and while no cable is connected.
            // A broken socket ignores the interaction entirely.
            if (Time.time > m_NextTimeCanInteract && !Connected)
            {
                if (socketStatus == PlugSocketStatus.Broken)
                    return;

                // The cable branch needs a selected object that carries an IDragCable and a socket
                // that accepts cables. Otherwise control falls through to the interactable.
                if (GameController.LocalPlayer.SelectedDragableObject.Get() != null && GameController.LocalPlayer.SelectedDragableObject.Get().GetComponent<IDragCable>() != null && canConnectCable)
                {

                    //player is holding drag cable
                    IDragCable tempDragCable = GameController.LocalPlayer.SelectedDragableObject.Get().GetComponent<IDragCable>();
                    // When the cable's other end is still held by the player, that end's
                    // OnInteract is called with the local player after a 0.1 second delay, once
                    // this end has been attached below.
                    if (tempDragCable.GetOppositeCable().IsConnectedToPlayer)
                        ExecuteAfter.Delay(0.1f, () => { tempDragCable.GetOppositeCable().OnInteract(GameController.LocalPlayer); });
                    tempDragCable.FoundPowerPlug(Socket);

                    UltimateSurvivalMod.GameControllerSecond.hotbar.resetSelectedSlot();

                    // Returns here so that the same interaction never also triggers the
                    // interactable.
                    return;
                }

                if (InteractableUse != null)
                {
                    // Completes the named quest only when the quest controller exists and reports
                    // that the quest can end, before the use starts.
                    if (Evlemex.OccupyMars.QuestSystem.QuestController.Instance && Evlemex.OccupyMars.QuestSystem.QuestController.Instance.CheckCanSetEnd("18 RestoreWaterForWell"))
                        Evlemex.OccupyMars.QuestSystem.QuestController.Instance.QuestEnd("18 RestoreWaterForWell");
                        
                    interactableUseStarted = true;
                    InteractableUse.OnInteract(player);
                }
            }
        }

        public override void OnRaycastStart(UltimateSurvival.PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastStart(player, allowInteraction);
            // A connected socket shows no prompt and clears the message text.
            if (Connected)
            {
                GameController.Crossair.listOfMessages[0].Toggle(false, false);
                toogle = false;
                GameController.Crossair.listOfMessages[0].SetText("");
            }
            else
            {
                int count = 0;
                // The index is turned into a 1-based number for display. Example: with four plugs,
                // the third one (index 2) shows "3" on its first line. The number line is left out
                // when the hub has only one plug.
                int id = getIdInPlugs(ref count) + 1;
                GameController.Crossair.m_CurrentCrosshair.SetActive(false);
                GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
                toogle = true;
                // Connect wording appears when the player holds a usable cable, or when there is
                // no interactable. Only a socket with an interactable and no held cable offers the
                // charge wording.
                if (GameController.LocalPlayer.SelectedDragableObject.Get() != null && GameController.LocalPlayer.SelectedDragableObject.Get().GetComponent<IDragCable>() != null && canConnectCable)
                {
                    if (SubstanceType == SubstanceType.Oxygen)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Oxygen) + '\n' + Language.Get(KeyTranslation.ConnectPlug));
                    }
                    else if (SubstanceType == SubstanceType.Water)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Water) + '\n' + Language.Get(KeyTranslation.ConnectPlug));
                    }
                    else if (SubstanceType == SubstanceType.Methane)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Methane) + '\n' + Language.Get(KeyTranslation.ConnectPlug));
                    }
                }
                else if (InteractableUse == null)
                {
                    if (SubstanceType == SubstanceType.Oxygen)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Oxygen) + '\n' + Language.Get(KeyTranslation.ConnectPlug));
                    }
                    else if (SubstanceType == SubstanceType.Water)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Water) + '\n' + Language.Get(KeyTranslation.ConnectPlug));
                    }
                    else if (SubstanceType == SubstanceType.Methane)
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Methane) + '\n' + Language.Get(KeyTranslation.ConnectPlug));
                    }
                }
                else 
                {
                    //check charge instead of connect
                    if (SubstanceType == SubstanceType.Oxygen )
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Oxygen) + '\n' + Language.Get(KeyTranslation.ChargeSuit));
                    }
                    else if (SubstanceType == SubstanceType.Water )
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Water) + '\n' + Language.Get(KeyTranslation.ChargeSuit));
                    }
                    else if (SubstanceType == SubstanceType.Methane )
                    {
                        GameController.Crossair.listOfMessages[0].SetText((count > 1 ? id.ToString() + "\n" : "") + Language.Get(KeyTranslation.Methane) + '\n' + Language.Get(KeyTranslation.ChargeSuit));
                    }
                }
            }

            // currentHP is divided by 100 to give the fill fraction. For example, 75 HP fills the
            // circle to 0.75. The panel is shown whether or not the socket is connected.
            UltimateSurvival.MonoSingleton<HPCirclePanel>.Instance.fillImage((currentHP / 100f));
            UltimateSurvival.MonoSingleton<HPCirclePanel>.Instance.show();
        }

        public override void OnRaycastUpdate(UltimateSurvival.PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastUpdate(player, allowInteraction);
            
            // Recolours the prompt on every raycast update, so the text follows changes in
            // allowInteraction while the player keeps aiming.
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);

        }

    }

}

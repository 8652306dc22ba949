/*
 * Shows the fuses of one building on the minimap and switches them. Init picks where the fuses
 * come from and fills the state and direction icons. Hover, hover-stop and click events then
 * toggle fuses through OnFuseChange, which switches the fuse and redraws the state icons. In the
 * energy base view it also refreshes power sections, and in every view it updates the detailed map
 * info. The panel joins the shared selectable queue on Open and leaves it on HidePanel.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.FuseManagement;
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class BuildingFusePanel : MonoBehaviour, IUICancelElement
    {
        [SerializeField] protected GameObject content;

        [SerializeField]
        protected List<Image> fuseStateIcons = new List<Image>();

        [SerializeField]
        protected List<Image> fuseDirectionIcons = new List<Image>();

        [SerializeField]
        private TweenManagerMinimap tweenManager;
        
        [Header("Fuse Colors references")]
        [SerializeField] private Sprite inSlot;
        [SerializeField] private Sprite NotInSlot;
        [SerializeField] private Sprite isOn;
        [SerializeField] private Sprite isNotOn;
        [SerializeField] private Sprite isDamage;

        protected List<SingleSectionManager> sectionsToUpdate = new List<SingleSectionManager>();

        protected PieceVitals targetVitals;
        protected IFusePanel fusePanel;
        protected BasePanel basePanel;

        /// <summary>
        /// Set back to true whenever the panel hides. While it is true, the next hover event only
        /// clears it and doesn't toggle a fuse.
        /// </summary>
        [SerializeField] private bool isJustOpen = true;

        /// <summary>
        /// One flag per fuse slot, true while a hover has toggled that fuse and hover stop should
        /// toggle it back. The array has six entries, so fuse ids must be 0 to 5.
        /// </summary>
        protected bool[] preparedForUse = new bool[6];

        public GameObject GetFirstSelected()
        {
            // Needs at least one state icon in the list.
            return fuseStateIcons[0].gameObject;
        }

        public bool OnCancel(out bool removeElement)
        {
            // Removes the first entry of the base panel's queue before hiding. removeElement stays
            // false because HidePanel removes this panel from the master queue itself.
            basePanel.RemoveFromSelectableQueue(0);
            removeElement = false;
            HidePanel();
            return true;
        }

        public void OnCancelForce()
        {
            isJustOpen = true;
            tweenManager.Hide();
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public void Open()
        {
            tweenManager.Open();
            // Queued with priority 2. UI selection then moves to the first fuse icon.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public void HidePanel()
        {
            isJustOpen = true;
            tweenManager.Hide();
            GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
            GameControllerSecond.MasterChangePanel.RestoreSelected();
        }

        public bool Init(PieceVitals vitals, BasePanel basePanel)
        {
            this.basePanel = basePanel;
            // A piece whose fuse box has a fuse comes first; otherwise the plug socket with fuse
            // is used if there is one. With neither, Init returns false and leaves targetVitals
            // and the icons as they were.
            if (vitals is PieceParameters && (vitals as PieceParameters).PieceParametersFuseBox.HasFuse())
            {
                fusePanel = (vitals as PieceParameters).PieceParametersFuseBox;
            }else if (vitals.PowerPlugSocketWithFuse)
            {
                fusePanel = vitals.PowerPlugSocketWithFuse;
            }
            else{
                return false;
            }

            // Clears any hover flags left from the building shown before.
            for(int a =0;a< preparedForUse.Length; a++)
            {
                preparedForUse[a] = false;
            }
            targetVitals = vitals;
            UpdateFuseStateIcons();
            UpdateFuseDirection();
            return true;
        }

        public void UpdateFuseStateIcons()
        {
            // Fuses are read by icon index, so the fuse box must hold at least as many fuses as
            // there are icons. Order of checks per slot: damaged, then empty slot, then on, then
            // off. For example, a damaged fuse that is switched on still shows the damage sprite.
            for (int a = 0; a < fuseStateIcons.Count; a++)
            {
                if (fusePanel.FusePanel.FuseBox.fuses[a].damaged)
                {
                    fuseStateIcons[a].sprite = isDamage;
                }
                else if (!fusePanel.FusePanel.FuseBox.fuses[a].IsInSlot())
                {
                    fuseStateIcons[a].sprite = NotInSlot;
                }
                else if (fusePanel.FusePanel.FuseBox.fuses[a].fuseSwitch.IsOn)
                {
                    fuseStateIcons[a].sprite = isOn;
                }
                else
                {
                    fuseStateIcons[a].sprite = isNotOn;
                }
            }
        }

        public void UpdateFuseDirection()
        {
            for (int a = 0; a < fuseDirectionIcons.Count; a++)
            {
                UpdateFuseIconDirection(a);
            }
        }

        private void UpdateFuseIconDirection(int index)
        {
            // The arrow follows the building's turn: the Y angles of the fuse panel's parent,
            // grandparent and great-grandparent are added, plus 90. Example: angles 0, 90 and 0
            // give 180, so a Left fuse is drawn at 270 degrees around Z.
            float rotateOffset = fusePanel.FusePanel.transform.parent.parent.parent.eulerAngles.y + fusePanel.FusePanel.transform.parent.parent.eulerAngles.y + fusePanel.FusePanel.transform.parent.eulerAngles.y + 90;
            // No arrow when the slot is empty or the slotted fuse has direction None.
            if (fusePanel.FusePanel.FuseBox.fuses[index].IsInSlot() && fusePanel.FusePanel.FuseBox.fuses[index].powerDirection == PowerDirection.None || !fusePanel.FusePanel.FuseBox.fuses[index].IsInSlot())
            {
                fuseDirectionIcons[index].gameObject.SetActive(false);
                return;
            }
            if (fusePanel.FusePanel.FuseBox.fuses[index].IsInSlot() && fusePanel.FusePanel.FuseBox.fuses[index].powerDirection != PowerDirection.None)
            {
                // The rotation is reset first, so a Global fuse, which has no rotating case, is
                // shown unrotated.
                fuseDirectionIcons[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
                fuseDirectionIcons[index].gameObject.SetActive(true);
                fuseDirectionIcons[index].sprite = MonoSingleton<GameController>.Instance.GetFuseDirectionArrow();
                switch (fusePanel.FusePanel.FuseBox.fuses[index].powerDirection)
                {
                    case PowerDirection.Global:
                        // Global doesn't rotate; it swaps the arrow for the first fuse box
                        // texture.
                        fuseDirectionIcons[index].sprite = MonoSingleton<GameController>.Instance.fuseBoxTextureList[0];
                        break;
                    case PowerDirection.Forward:
                        fuseDirectionIcons[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0 + rotateOffset);
                        break;
                    case PowerDirection.Left:
                        fuseDirectionIcons[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90 + rotateOffset);
                        break;
                    case PowerDirection.Right:
                        fuseDirectionIcons[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 270 + rotateOffset);
                        break;
                    case PowerDirection.Backward:
                        fuseDirectionIcons[index].gameObject.transform.localRotation = Quaternion.Euler(0, 0, 180 + rotateOffset);
                        break;
                }
            }
        }

        protected bool CheckFuseCondition(int id)
        {
            // Damaged fuses and empty slots can't be toggled; the click and hover handlers do
            // nothing for them.
            if (fusePanel.FusePanel.FuseBox.fuses[id].damaged || !fusePanel.FusePanel.FuseBox.fuses[id].IsInSlot())
            {
                return false;
            }
            return true;
        }

        public void OnFuseClick(int id)
        {
            // A click during a hover preview only clears the flag, so the hover toggle is kept
            // when the pointer leaves. A click with no preview toggles the fuse directly.
            if (CheckFuseCondition(id))
            {
                if (preparedForUse[id])
                {
                    preparedForUse[id] = false;
                }
                else
                {
                    OnFuseChange(id);
                }
            }
        }

        public void OnFuseHover(int id)
        {
            // A hover toggles the fuse as a preview and marks it. The matching hover stop toggles
            // it back unless a click has cleared the mark.
            if (!isJustOpen)
            {
                if (CheckFuseCondition(id) && !preparedForUse[id])
                {
                    preparedForUse[id] = true;
                    OnFuseChange(id);
                }
            }
            else
            {
                isJustOpen = false;
            }
        }

        public void OnFuseHoverStop(int id)
        {
            // Undoes the hover preview by toggling the fuse again.
            if (CheckFuseCondition(id) && preparedForUse[id])
            {
                preparedForUse[id] = false;
                OnFuseChange(id);
            }
        }

        private void OnFuseChange(int id)
        {
            fusePanel.SwitchFuseAction(id);
            UpdateFuseStateIcons();
            // In the energy base view, a piece's own power section and the section of each piece
            // attached to its room sockets are collected once each and refreshed together. Other
            // vitals only update their energy sprite.
            if (MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1 == GameControllerSecond.ActualBaseStatus.Energy)
            {
                if (targetVitals is PieceParameters)
                {
                    // The list is a reused field, so it is cleared each time to keep sections from
                    // earlier clicks out.
                    sectionsToUpdate.Clear();
                    sectionsToUpdate.Add((targetVitals as PieceParameters).PowerSection);
                    foreach (UltimateSurvival.Building.Socket socket in (targetVitals as PieceParameters).RoomHandler.Sockets)
                    {
                        foreach (UltimateSurvival.Building.Socket socket1 in socket.attachedSocked)
                        {
                            if (!sectionsToUpdate.Contains(socket1.Piece.pieceParameters.PowerSection))
                            {
                                sectionsToUpdate.Add(socket1.Piece.pieceParameters.PowerSection);
                            }
                        }
                    }
                    MonoSingleton<GameControllerSecond>.Instance.RefreshElectricitySectionsBaseStatus(sectionsToUpdate);
                }
                else
                {
                    targetVitals.spriteEnergy();
                }
            }
            // Runs in every base view after the switch, so the detailed info shows the new fuse
            // state.
            targetVitals.setMapDetailedInfo(basePanel);
        }
    }
}

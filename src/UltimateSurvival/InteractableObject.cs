/*
 * Base component for things a player can look at and use. Subclasses override the raycast,
 * interact, grab and examine callbacks, and this class holds the shared outline and locking state.
 * AddOutline gathers Outline components from the highest-detail renderers, or from every
 * MeshRenderer when there is no LODGroup, into the outlines list, disabled and colored.
 * ToggleOutline later switches that list on or off, and RemoveOutline destroys any Outline on
 * those renderers that the list does not own. In co-op, LockInteractions and UnlockInteractions
 * switch the object's own colliders and a lock indicator.
 */
using System;
using System.Collections.Generic;
using cakeslice;
using Evlemex.OccupyMars.MarsCoop;
using UnityEngine;

namespace UltimateSurvival
{
    public class InteractableObject : MonoBehaviour, IExamineObject
    {
        /// <summary>
        /// Outline components this object owns. AddOutline fills it, ToggleOutline enables or
        /// disables its entries, and RemoveOutline spares only the components listed here.
        /// </summary>
        [SerializeField] private List<Outline> outlines = new List<Outline>();
        /// <summary>
        /// Value that AddOutline assigns to the color of every owned outline.
        /// </summary>
        [SerializeField] protected int outlineColor = 3;
        [SerializeField] protected bool manageOutlineByManager = true;
        
        /// <summary>
        /// Optional target that receives the examine action; it is tested with Unity's object
        /// truthiness, so an unassigned or destroyed target counts as absent.
        /// </summary>
        public KnowlageTarget.KnowledgeTargetNavigation knowledgeTarget;

        [SerializeField] protected GameObject interactionLockedIndicator;
        
        public List<Outline> Outlines => outlines;
        /// <summary>
        /// A getter-only auto-property with no initializer, so it is false unless a subclass
        /// overrides it.
        /// </summary>
        public virtual bool CanRaycastWithToolInHand { get; }
        public bool ManageOutlineByManager
        {
            get => manageOutlineByManager;
            set => manageOutlineByManager = value;
        }
        /// <summary>
        /// Stays unchanged when co-op is inactive, because both lock methods return early in that
        /// case.
        /// </summary>
        public bool InteractionsLocked { get; private set; }

        public event Action OnInteractEvent;
        public event Action OnInteractEndEvent;
        public event Action OnInteractHoldEvent;
        
        private void OnEnable()
        {
        }

        /// <summary>
        /// C# only lets the declaring class raise an event, so subclasses raise OnInteractEvent
        /// through this method.
        /// </summary>
        protected void InvokeOnInteractEvent()
        {
            OnInteractEvent?.Invoke();
        }

        protected void InvokeOnInteractEndEvent()
        {
            OnInteractEndEvent?.Invoke();
        }
        
        public virtual void OnRaycastStart(PlayerEventHandler player, bool allowInteraction = true)
        {
        }

        public virtual void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction = true)
        {
        }

        //Called when the player stops interacting or press the interact button again
        //Useful for buttons, levers and similar.
        public virtual void OnInteractEnd(PlayerEventHandler player)
        {
        }

        //Called when the player clicks on the left mouse button while the Interactable Object is colliding with the ray.
        public virtual void OnInteract(PlayerEventHandler player)
        {
        }

        public virtual void OnInteractHold(PlayerEventHandler player)
        {
        }
        
        //Called when the player stops looking at the Interactable Object
        public virtual void OnRaycastEnd(PlayerEventHandler player)
        {
        }

        public virtual void OnGrab(PlayerEventHandler player)
        {
        }

        /// <summary>
        /// Forwards the examine action to knowledgeTarget when one is assigned; otherwise it does
        /// nothing.
        /// </summary>
        public virtual void OnExamine(PlayerEventHandler player)
        {
            if (knowledgeTarget)
            {
                knowledgeTarget.Interact();
            }
        }

        public virtual void LockInteractions()
        {
            // Outside a co-op session locking is a no-op, so no colliders are disabled and the
            // indicator stays as it is.
            if (!MarsCoopManager.CoopActive)
                return;
            
            InteractionsLocked = true;

            // Only colliders on this GameObject are switched off, not those on its children, so
            // raycasts stop hitting the object itself.
            foreach (var collider in GetComponents<Collider>())
            {
                collider.enabled = false;
            }

            if (interactionLockedIndicator != null)
            {
                interactionLockedIndicator.SetActive(true);
            }
        }

        public virtual void UnlockInteractions()
        {
            if (!MarsCoopManager.CoopActive)
                return;
            
            InteractionsLocked = false;
            // Enables every collider on this GameObject, whatever state it had before locking.
            foreach (var collider in GetComponents<Collider>())
            {
                collider.enabled = true;
            }

            if (interactionLockedIndicator != null)
            {
                interactionLockedIndicator.SetActive(false);
            }
        }
        
        public bool CanShowExamInfo()
        {
            // True only when a target is assigned and it reports that its information has not been
            // shown yet.
            return knowledgeTarget && knowledgeTarget.InformationWasShow() == false;
        }
        
        public void RemoveOutline()
        {
            // Any exception thrown while searching or destroying is caught and ignored, so the
            // method never throws.
            try
            {
                var lodGroups = GetComponentsInChildren<LODGroup>();

                if (lodGroups.Length > 0)
                {
                    foreach (var lodGroup in lodGroups)
                    {
                        // LOD index 0 is the highest level of detail, matching the renderers that
                        // AddOutline equips.
                        foreach (var render in lodGroup.GetLODs()[0].renderers)
                        {
                            // LOD renderer slots can be empty, so null entries are skipped.
                            if (render == null)
                                continue;

                            var currentOutlines = render.GetComponents<Outline>();

                            for (int i = 0; i < currentOutlines.Length; i++)
                            {
                                // Outlines in the owned list survive; all others on the renderer
                                // are destroyed. Unity defers the destruction to the end of the
                                // frame.
                                if (!outlines.Contains(currentOutlines[i]))
                                {
                                    Destroy(currentOutlines[i]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    var renderers = GetComponentsInChildren<MeshRenderer>();

                    foreach (var renderer in renderers)
                    {
                        var currentOutlines = renderer.GetComponents<Outline>();
                        foreach (var outline in currentOutlines)
                        {
                            for (int i = 0; i < currentOutlines.Length; i++)
                            {
                                if (!outlines.Contains(currentOutlines[i]))
                                {
                                    Destroy(currentOutlines[i]);
                                }
                            }
                        }
                    }
                }

              
            }
            catch
            {
            }

            
            
        }
        
        public void AddOutline()
        {
            // If there's a LOD Group, an individual outline must be added to each Materials in the highest Level Of Detail, which is the first element in the array.
            try
            {
                var lodGroups = GetComponentsInChildren<LODGroup>();

                if (lodGroups.Length > 0)
                {
                    foreach (var lodGroup in lodGroups)
                    {
                        foreach (var render in lodGroup.GetLODs()[0].renderers)
                        {
                            if (render == null)
                                continue;

                            // GetComponent returns only the first Outline on the GameObject, so at
                            // most one existing outline per renderer is reused.
                            if (render.gameObject.GetComponent<Outline>())
                            {
                                if (!outlines.Contains(render.gameObject.GetComponent<Outline>()))
                                {
                                    outlines.Add(render.gameObject.GetComponent<Outline>());
                                }
                            }
                            else
                            {
                                // A renderer without an Outline gets a new one, and it is recorded
                                // as owned.
                                outlines.Add(render.gameObject.AddComponent<Outline>());
                            }
                        }

                        foreach (var outline in outlines)
                        {
                            // New and reused outlines start hidden and take outlineColor;
                            // ToggleOutline(true) shows them later.
                            outline.enabled = false;
                            outline.color = outlineColor;
                        }
                    }
                }
                else // Else add one Outline for each Object that has a Mesh renderer.
                {
                    // With no LODGroup, each MeshRenderer in the hierarchy, including this
                    // GameObject's own, gets an outline.
                    var renderers = GetComponentsInChildren<MeshRenderer>();

                    foreach (var renderer in renderers)
                    {
                        if (renderer.gameObject.GetComponent<Outline>())
                        {
                            if (!outlines.Contains(renderer.gameObject.GetComponent<Outline>()))
                            {
                                outlines.Add(renderer.gameObject.GetComponent<Outline>());
                            }
                        }
                        else
                        {
                            outlines.Add(renderer.gameObject.AddComponent<Outline>());
                        }
                    }

                    foreach (var outline in outlines)
                    {
                        outline.enabled = false;
                        outline.color = outlineColor;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The base implementation always returns true; subclasses may override it.
        /// </summary>
        public virtual bool CheckOutlineCondition()
        {
            return true;
        }

        /// <summary>
        /// The base implementation always returns false; subclasses may override it.
        /// </summary>
        public virtual bool ForceOutline()
        {
            return false;
        }
        
        public virtual void ToggleOutline(bool active)
        {
            // Destroyed Unity components compare equal to null, so they are pruned first and
            // setting enabled never touches a destroyed outline.
            outlines.RemoveAll(item => item == null);

            foreach (var o in outlines)
            {
                o.enabled = active;
            }
        }
        
        /// <summary>
        /// Uses an 'as' cast, so the result is null when this object is not an ItemPickup; the next
        /// two methods work the same way for their types.
        /// </summary>
        public ItemPickup AsItemPickup()
        {
            return this as ItemPickup;
        }
        
        public DragableObject AsDraggable()
        {
            return this as DragableObject;
        }

        public IDragCable AsDragCable()
        {
            return this as IDragCable;
        }
    }
}

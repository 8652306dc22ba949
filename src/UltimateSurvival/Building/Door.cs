using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UltimateSurvival.Building
{
    /// <summary>
    /// A door that swings its models between the closed and open rotations when used. Use is refused while locked
    /// (canUse false), within the interaction threshold of the last use, or when an open condition or an additional
    /// component says no. DoOnOpenClose is invoked on every open and close.
    /// </summary>
    public class Door : InteractableObject
    {
        [Serializable]
        public class DoorEvent : UnityEvent<Door> { }

        /// <summary>What kind of door it is; doors and shelf doors play the player's door animation.</summary>
        public enum DoorType
        {
            Door,
            ShelfDoor,
            Drawer
        }

        [Header("Door")]
        [SerializeField] protected Transform[] m_Model = new Transform[0];
        [SerializeField] protected Vector3 m_ClosedRotation;
        [SerializeField] protected Vector3 m_OpenRotation = new Vector3(0f, 90f, 0f);
        [SerializeField] protected float m_AnimationSpeed = 5f;
        [SerializeField] protected float m_InteractionThreeshold = 1f;
        [SerializeField] protected Collider m_Collider;
        [SerializeField] protected bool m_Open;
        [SerializeField] protected bool blockInteraction;
        [SerializeField] protected DoorType type;
        /// <summary>Seconds a door used without animation (e.g. from a lever) waits before it moves.</summary>
        [SerializeField] protected float openDelay;

        [Header("Sounds")]
        [SerializeField] protected AudioSource _as;
        [SerializeField] protected AudioClip m_DoorOpen;
        [SerializeField] protected AudioClip m_DoorClose;

        [Header("Links")]
        /// <summary>Used together with this door (e.g. a lock); driven on each use.</summary>
        [SerializeField] protected InteractableObject connectedInteractableObj;
        [SerializeField] protected List<DoorOpenCondition> openConditions = new List<DoorOpenCondition>();
        [SerializeField] protected List<DoorAdditionalComponent> additionalComponents = new List<DoorAdditionalComponent>();

        /// <summary>False locks the door (e.g. during the tutorial).</summary>
        public bool canUse = true;
        public DoorEvent DoOnOpenClose = new DoorEvent();

        protected float m_NextTimeCanInteract;
        /// <summary>The lever that used the door this time (one use only).</summary>
        protected DoorOpener temporaryOpener;
        /// <summary>Set once the campaign start prepared the door.</summary>
        protected bool isPrepareForCampaigne;

        /// <summary>The DoorData that saves this door's state (set in prefab mode).</summary>
        [HideInInspector] public DoorData doorData;

        public bool IsOpen => m_Open;
        public bool Open => m_Open;
        public bool inAnimation { get; protected set; }
        public bool BlockInteraction { get => blockInteraction; set => blockInteraction = value; }
        public Collider Collider => m_Collider;

        public override void OnInteract(PlayerEventHandler player)
        {
            onInteractBase(player, true);
        }

        /// <summary>Used when a save is loaded: the door takes the saved state without animation.</summary>
        public virtual void OnInteractLoad(PlayerEventHandler player)
        {
            onInteractBase(player, false);
        }

        /// <summary>Used through a lever (or a linked door): the lever is kept for this one use.</summary>
        public void OnInteractWrap(PlayerEventHandler player, DoorOpener opener, bool useAnimation)
        {
            temporaryOpener = opener;
            onInteractBase(player, useAnimation);
        }

        /// <summary>The player stands no more than 0.3 above the door's pivot and closer than 1 on the flat.</summary>
        protected bool IsPlayerInRadius(PlayerEventHandler player)
        {
            if (player.transform.position.y - transform.position.y > 0.3f)
                return false;
            return Vector3.Distance(FlatVector.Get(player.transform.position), FlatVector.Get(transform.position)) < 1.0f;
        }

        /// <summary>Uses the door even while it is locked (canUse stays as it was).</summary>
        public void forceUse(PlayerEventHandler player, bool consumeDurability)
        {
            bool wasUsable = canUse;
            canUse = true;
            onInteractBase(player, consumeDurability);
            canUse = wasUsable;
        }

        public void UnlockDoor()
        {
            canUse = true;
            blockInteraction = false;
        }

        /// <summary>Campaign start: the door is unlocked and shut.</summary>
        public void PrepareForCampaigne()
        {
            isPrepareForCampaigne = true;
            UnlockDoor();
            SetRotationAfterLoad(false);
        }

        /// <summary>Puts the door at once in the given state (no animation, no sound).</summary>
        public void SetRotationAfterLoad(bool open)
        {
            StopAllCoroutines();
            m_Open = open;
            inAnimation = false;
            var rotation = Quaternion.Euler(open ? m_OpenRotation : m_ClosedRotation);
            foreach (var model in m_Model)
                if (model)
                    model.localRotation = rotation;
            if (m_Collider)
                m_Collider.enabled = true;
        }

        protected virtual void onInteractBase(PlayerEventHandler player, bool useAnimation)
        {
            if (!canUse || blockInteraction || Time.time <= m_NextTimeCanInteract)
                return;

            // Only opening is conditional; a door can always be shut.
            if (!m_Open)
                foreach (var condition in openConditions)
                    if (condition && !condition.CanOpenDoor(player))
                    {
                        condition.OnFailedToOpenDoor(player);
                        return;
                    }

            foreach (var component in additionalComponents)
                if (component && !component.OnInteract(this))
                    return;

            if (connectedInteractableObj)
                connectedInteractableObj.OnInteract(player);

            StopAllCoroutines();
            StartCoroutine(C_DoAnimation(!m_Open, useAnimation));
            m_NextTimeCanInteract = Time.time + m_InteractionThreeshold;

            if (_as)
            {
                var clip = m_Open ? m_DoorOpen : m_DoorClose;
                if (clip)
                    _as.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Sets the state at once and turns the models to it (gradually when <paramref name="useAnimation"/>), the collider
        /// off while moving.
        /// </summary>
        protected virtual IEnumerator C_DoAnimation(bool open, bool useAnimation)
        {
            m_Open = open;
            inAnimation = true;
            DoOnOpenClose.Invoke(this);

            if (m_Collider)
                m_Collider.enabled = false;

            var target = Quaternion.Euler(open ? m_OpenRotation : m_ClosedRotation);
            if (useAnimation)
            {
                while (m_Model.Length > 0 && m_Model[0] && Quaternion.Angle(target, m_Model[0].localRotation) > 0.5f)
                {
                    foreach (var model in m_Model)
                        if (model)
                            model.localRotation = Quaternion.Lerp(model.localRotation, target, Time.deltaTime * m_AnimationSpeed);
                    yield return null;
                }
            }
            foreach (var model in m_Model)
                if (model)
                    model.localRotation = target;

            if (m_Collider)
                m_Collider.enabled = true;
            inAnimation = false;

            foreach (var component in additionalComponents)
                if (component)
                    component.OnAnimationEnded(this);
        }
    }
}

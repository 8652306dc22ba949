using UltimateSurvival;
using UnityEngine;

/// <summary>
/// The player's look ray. Every frame it casts from the world camera's centre; the interactable
/// it hits gets OnRaycastStart/Update/End (with whether it is close enough to use) and becomes the
/// object the player's interact input acts on. Hits are kept in the player's RaycastData.
/// Disabling the component stops all of this (cutscenes, menus, drag animations).
/// </summary>
public class RaycastManager : PlayerBehaviour
{
    [SerializeField] public Camera m_WorldCamera;

    [Tooltip("How far the ray reaches; prompts are shown up to here.")]
    [SerializeField] protected float m_RayLength = 3f;

    [Tooltip("How close an object must be to be used.")]
    [SerializeField] protected float m_InteractableRayDistance = 2f;

    [SerializeField] protected LayerMask m_LayerMask = -1;

    [Tooltip("Closer than this, the player counts as close to an object.")]
    [SerializeField] protected float m_TooCloseThreeshold = 0.5f;

    [HideInInspector] public RaycastHit hitInfo;

    protected InteractableObject lastInteractObject;

    public float RayLength => m_RayLength;

    public float InteractableRayDistance => m_InteractableRayDistance;

    public LayerMask LayerMask { get => m_LayerMask; set => m_LayerMask = value; }

    /// <summary>True while the object looked at is within reach.</summary>
    public bool AllowInteraction { get; protected set; }

    public virtual InteractableObject getLastInteractObject()
    {
        return lastInteractObject;
    }

    /// <summary>Makes obj the object interaction acts on (an object handed to the player by code).</summary>
    public void ForceSetLastInteractableObject(InteractableObject obj)
    {
        lastInteractObject = obj;
    }

    public virtual Ray getRay()
    {
        if (m_WorldCamera == null)
        {
            return new Ray(transform.position, transform.forward);
        }
        return new Ray(m_WorldCamera.transform.position, m_WorldCamera.transform.forward);
    }

    protected virtual void OnEnable()
    {
        Player.InteractOnce.SetTryer(Try_InteractOnce);
        Player.InteractOnceEnd.SetTryer(Try_InteractOnceEnd);
    }

    protected virtual void OnDisable()
    {
        // The object looked at loses its prompt; nothing is looked at while disabled.
        RaycastData last = Player.RaycastData.Get();
        if (last && last.ObjectIsInteractable)
        {
            last.InteractableObject.OnRaycastEnd(Player);
        }
        Player.RaycastData.Set(null);
        AllowInteraction = false;
    }

    protected bool Try_InteractOnce()
    {
        if (lastInteractObject == null || !AllowInteraction)
            return false;
        lastInteractObject.OnInteract(Player);
        return true;
    }

    protected bool Try_InteractOnceEnd()
    {
        if (lastInteractObject == null)
            return false;
        lastInteractObject.OnInteractEnd(Player);
        return true;
    }

    protected virtual void Update()
    {
        if (Player.InteractContinuously.Get() && lastInteractObject != null && AllowInteraction)
        {
            lastInteractObject.OnInteractHold(Player);
        }

        RaycastData lastRaycastData = Player.RaycastData.Get();

        if (Physics.Raycast(getRay(), out hitInfo, m_RayLength, m_LayerMask, QueryTriggerInteraction.Collide))
        {
            RaycastData currentRaycastData = new RaycastData(hitInfo);
            Player.RaycastData.Set(currentRaycastData);
            AllowInteraction = hitInfo.distance < m_InteractableRayDistance;

            if (currentRaycastData.ObjectIsInteractable && (!lastRaycastData || currentRaycastData.InteractableObject != lastRaycastData.InteractableObject))
            {
                if (lastRaycastData && lastRaycastData.ObjectIsInteractable)
                {
                    lastRaycastData.InteractableObject.OnRaycastEnd(Player);
                }
                lastInteractObject = currentRaycastData.InteractableObject;
                lastInteractObject.OnRaycastStart(Player, AllowInteraction);
            }
            else if (currentRaycastData.ObjectIsInteractable)
            {
                lastInteractObject = currentRaycastData.InteractableObject;
                lastInteractObject.OnRaycastUpdate(Player, AllowInteraction);
            }
            else
            {
                if (lastRaycastData && lastRaycastData.ObjectIsInteractable)
                {
                    lastRaycastData.InteractableObject.OnRaycastEnd(Player);
                }
                lastInteractObject = null;
            }
        }
        else
        {
            if (lastRaycastData && lastRaycastData.ObjectIsInteractable)
            {
                lastRaycastData.InteractableObject.OnRaycastEnd(Player);
            }
            Player.RaycastData.Set(null);
            AllowInteraction = false;
            lastInteractObject = null;
        }

        bool isCloseNow = Player.RaycastData.Get() && Player.RaycastData.Get().HitInfo.distance < m_TooCloseThreeshold;
        Player.IsCloseToAnObject.Set(isCloseNow);
    }
}

/*
 * Casts a ray from the camera each frame, tracks which interactable object the player is looking
 * at, and sends it start, update and end callbacks through the Player's RaycastData value. It also
 * forwards held interaction to the last interacted object, registers workbench interact tryers on
 * enable, and sets the player's too-close flag from the hit distance.
 */
using UltimateSurvival;
using UnityEngine;

public class RaycastManagerVR : RaycastManager
{
    [HideInInspector] public RaycastData lastRaycastData; // container

    public override InteractableObject getLastInteractObject()
    {
        return lastInteractObject;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Player.WorkbenchInteract.SetTryer(Try_InteractOnce);
        Player.WorkbenchInteractOnceEnd.SetTryer(Try_InteractOnceEnd);
    }

    public override Ray getRay()
    {
        return new Ray(m_WorldCamera.transform.position, m_WorldCamera.transform.forward);
    }

    protected override void Update()
    {
        if (Player.InteractContinuously.Get() && lastInteractObject != null)
        {
            lastInteractObject.OnInteractHold(Player);
        }

        Ray ray = getRay();
        lastRaycastData = Player.RaycastData.Get();


        // Trigger colliders count as hits. A different interactable ends the previous one, if any,
        // and then starts the new one; the same interactable gets an update; a non-interactable
        // hit ends the previous interactable.
        if (Physics.Raycast(ray, out hitInfo, RayLength, LayerMask, QueryTriggerInteraction.Collide))
        {
            RaycastData currentRaycastData = new RaycastData(hitInfo);

            Player.RaycastData.Set(currentRaycastData);

            if (currentRaycastData.ObjectIsInteractable && (!lastRaycastData || currentRaycastData.InteractableObject != lastRaycastData.InteractableObject))
            {
                if (lastRaycastData && lastRaycastData.ObjectIsInteractable)
                {
                    lastRaycastData.InteractableObject.OnRaycastEnd(Player);
                }


                currentRaycastData.InteractableObject.OnRaycastStart(Player);
            }
            else if (currentRaycastData.ObjectIsInteractable)
            {
                currentRaycastData.InteractableObject.OnRaycastUpdate(Player);
            }
            else if (lastRaycastData && lastRaycastData.ObjectIsInteractable)
            {
                lastRaycastData.InteractableObject.OnRaycastEnd(Player);
            }

        }
        else if (lastRaycastData)
        {
            if (lastRaycastData.ObjectIsInteractable)
            {
                lastRaycastData.InteractableObject.OnRaycastEnd(Player);
            }

            Player.RaycastData.Set(null);
        }


        // Reads the value set above, so after a miss this is false.
        bool isCloseNow = Player.RaycastData.Get() && Player.RaycastData.Get().HitInfo.distance < m_TooCloseThreeshold;

        Player.IsCloseToAnObject.Set(isCloseNow);
    }
}

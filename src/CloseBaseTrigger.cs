/*
 * Locks the lobby door held by the building quest getter when a collider tagged Player enters
 * while that door is unlocked, then disables this component.
 */
using UnityEngine;

public class CloseBaseTrigger : MonoBehaviour
{
    [SerializeField] private QuestReferenceGetterBuildingSimple questReferenceGetterBuildingSimple;

    public void OnTriggerEnter(Collider collider)
    {
        if(collider.CompareTag("Player") && !questReferenceGetterBuildingSimple.doorLobby4.isLocked )
        {
            questReferenceGetterBuildingSimple.doorLobby4.isLocked = true;
            this.enabled = false;
        }
        
    }
}

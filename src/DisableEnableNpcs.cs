/*
 * Turns a list of NPC animators on or off when an object with playerTag enters this trigger. The
 * direction is set by the serialized option.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableEnableNpcs : MonoBehaviour
{
    enum EnableDisable
    {
        Enable,
        Disable
    }

    [SerializeField] private EnableDisable option;
    [SerializeField] private string playerTag;
    [SerializeField] private List<Animator> npcs = new List<Animator>();

    bool status;

    void Start()
    {
        //we get status 
        status = option == EnableDisable.Enable ? true : false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The first animator stands in for the whole list. If it is already in the target state,
        // every trigger entry is ignored. An empty list, or a null first entry, also returns
        // early.
        if (npcs == null || npcs.Count < 1 || npcs[0] == null || npcs[0].enabled == status) return;

        if (other.CompareTag(playerTag))
        {
            foreach (var animator in npcs)
            {
                animator.enabled = status;
            }
        }
    }
}

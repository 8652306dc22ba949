/*
 * Activates the fuse object and turns on its outline highlight when quest logic calls TurnOnFuse.
 */
using cakeslice;
using Evlemex.OccupyMars.QuestSystem;
using UnityEngine;

public class QuestReferenceGetterGubernatorRoom : QuestReferenceGetter
{
    [SerializeField]
    private GameObject fuse;

    [SerializeField]
    private Outline fuseOutline;

    public void TurnOnFuse()
    {
        fuse.SetActive(true);
        fuseOutline.enabled = true;
    }
}

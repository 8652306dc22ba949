/*
 * Asset created from the Trash/Info menu that references a parent Trash component.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Trash/Info")]
public class TrashElementInfo : ScriptableObject
{
    public Trash partTrashParent;
}

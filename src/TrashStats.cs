/*
 * Asset created from the Trash/Trash Stats menu, holding a counter and a local scale that defaults
 * to (100, 100, 30).
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Trash/Trash Stats")]
public class TrashStats : ScriptableObject
{
    public int trashCounter;
    public Vector3 localTrashScale = new Vector3(100f, 100f, 30f);
}

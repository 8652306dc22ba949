/*
 * MonoBehaviour for a trash element, with a public RemoveTrashElement method.
 */
using UnityEngine;

public class TrashElement : MonoBehaviour
{
    public void RemoveTrashElement()
    {
    }
}

/*
 * Exposes an inspector-assigned list of Trash components through a getter-only property.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrashController : MonoBehaviour
{
    [SerializeField]
    private List<Trash> trashes;

    public List<Trash> Trashes
    {
        get
        {
            return this.trashes;
        }
    }
}

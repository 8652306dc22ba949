/*
 * Holds an element reference and a clean-parts flag, with no behaviour of its own.
 */
using UnityEngine;

public class OutpostElement : MonoBehaviour
{
    public GameObject element;

    [SerializeField] bool haveCleanParts;

    public bool HaveCleanParts { get => haveCleanParts; set => haveCleanParts = value; }
}

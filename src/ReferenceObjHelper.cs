/*
 * Component exposing one GameObject reference, set in the inspector or by code, for tutorial steps
 * such as PickupItemStep to read.
 */
using UnityEngine;

public class ReferenceObjHelper : MonoBehaviour
{
    [SerializeField] GameObject targetObj;

    public GameObject TargetObj { get => targetObj; set => targetObj = value; }
}

/*
 * Empty component flagged to run in edit mode; it defines no behavior.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorPerformance : MonoBehaviour
{
}

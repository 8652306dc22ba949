/*
 * Empty component marked to run in edit mode; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[ExecuteInEditMode]
public class SunFinder : MonoBehaviour
{
}

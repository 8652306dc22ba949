/*
 * Tags a segment with a Form enum that panel swaps must match.
 */
using UnityEngine;

public class WallPanelSegment : MonoBehaviour
{
    public enum Form
    {
        CircleNormal
    }
    public Form form;
}

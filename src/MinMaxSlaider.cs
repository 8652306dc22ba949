/*
 * Subclasses the UI Slider without adding or overriding any members.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinMaxSlaider : Slider
{
}

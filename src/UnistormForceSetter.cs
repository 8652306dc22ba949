/*
 * Data-only component: a working flag and five fog colors (twilight, morning, day, dusk, night),
 * with no methods.
 */
using UnityEngine;

public class UnistormForceSetter : MonoBehaviour
{
    public bool working = false;
    public Color fogTwilightColor;
    public Color fogMorningColor;
    public Color fogDayColor;
    public Color fogDuskColor;
    public Color fogNightColor;
}

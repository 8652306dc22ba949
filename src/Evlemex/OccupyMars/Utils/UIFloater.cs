/*
 * Eases a UI panel opposite to the smoothed mouse-look movement each frame.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Utils
{
public class UIFloater : MonoBehaviour {
    public RectTransform mainPanel;
    public float factor;
    public float speed;

    void Update () {
        // The look delta is negated and its axes swapped, so a move of (2, 1) gives an offset of
        // (-1, -2). Vector2.Lerp clamps its fraction, so deltaTime * speed of 1 or more snaps the
        // panel to the target.
        Vector2 offset = UltimateSurvival.MouseLook.Instance.GetSmoothMove() * -1f;
        float x = offset.x;
        offset.x = offset.y;
        offset.y = x;
        mainPanel.anchoredPosition = Vector2.Lerp(mainPanel.anchoredPosition, offset * factor, Time.deltaTime * speed);
    }
}
}

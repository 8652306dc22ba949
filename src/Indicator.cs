/*
 * Screen-space marker for a Target. Init takes the target point and colours the icon, arrow and
 * distance texts by target type; LateUpdate then moves the marker each frame. An on-screen target
 * shows the icon at its projected position. An off-screen target shows an arrow pinned to a
 * rectangle at 90% of the half-screen, rotated toward the target. The distance to the local player
 * is rewritten every frame.
 */
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.UI.GridLayoutGroup;

public class Indicator : MonoBehaviour
{
    [SerializeField]
    Transform indicatorImage;
    [SerializeField]
    Transform arrowImage;

    [SerializeField]
    TextMeshProUGUI distanceValueText;
    [SerializeField]
    TextMeshProUGUI distanceUnitText;

    Transform target;
    Image imgIndicator;
    Image imgArrow;

    /// <summary>
    /// Set only for Knowledge targets, in Init or by SetKnowledgeParameters; Init clears it for the
    /// other listed types.
    /// </summary>
    bool isKnowledgeInfo = false;

    float fadeTime = 1f;

    Target targetObject;
    Color defaultColor;

    TargetType targetType;

    float curentAlpha;
    float targetAlpaha;

    public Transform Target
    {
        get
        {
            return target;
        }
    }

    public Target TargetObject
    {
        get
        {
            return targetObject;
        }
    }

    public void Init(Target initTarget)
    {
        targetObject = initTarget;

        target = initTarget.GetTargetPoint();

        imgIndicator = indicatorImage.GetComponent<Image>();
        imgArrow = arrowImage.GetComponent<Image>();

        defaultColor = imgIndicator.color;

        targetType = initTarget.GetTargetType();

        // Stays clear for an unlisted type, so the marker is then drawn fully transparent.
        Color targetColor = Color.clear;

        switch (targetType)
        {
            case TargetType.Mission:

                targetColor = GameControllerSecond.TargetManager.MissionColor;
                if (isKnowledgeInfo)
                {
                    isKnowledgeInfo = false;
                }

                break;

            case TargetType.Knowledge:
                targetColor = GameControllerSecond.TargetManager.knowladgeTargetColor;
                isKnowledgeInfo = true;

                break;

            case TargetType.MapPin:

                // MapPin is the only type coloured from the Target itself.
                targetColor = initTarget.Color;

                if (isKnowledgeInfo)
                {
                    isKnowledgeInfo = false;
                }

                break;

            case TargetType.WaterSpot:

                targetColor = GameControllerSecond.TargetManager.waterSpotTargerColor;

                if (isKnowledgeInfo)
                {
                    isKnowledgeInfo = false;
                }

                break;

            case TargetType.Danger:

                targetColor = GameControllerSecond.TargetManager.dangerTargetColor;

                if (isKnowledgeInfo)
                {
                    isKnowledgeInfo = false;
                }

                break;

            default:
                break;
        }
       
        imgIndicator.color = targetColor;
        imgArrow.color = targetColor;
        distanceValueText.color = targetColor;
        distanceUnitText.color = targetColor;

        gameObject.SetActive(true);
    }

    void LateUpdate()
    {
        // Unity's null check also covers a destroyed target. The manager is called with null and
        // positioning is skipped for this frame.
        if (target == null)
        {
            TargetManager.RemoveTransformTarget(null);
            return;
        }

        Vector3 iconPos = GameController.WorldCamera.WorldToScreenPoint(target.position);

        if (iconPos.z > 0 && iconPos.x > 0 && iconPos.x < Screen.width
            && iconPos.y > 0 && iconPos.y < Screen.height)
        {
            if (!indicatorImage.gameObject.activeSelf)
            {
                indicatorImage.gameObject.SetActive(true);
                arrowImage.gameObject.SetActive(false);
            }

            transform.position = new Vector3(iconPos.x, iconPos.y, 0);

            if (transform.localEulerAngles != Vector3.zero)
                transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            if (!arrowImage.gameObject.activeSelf)
            {
                arrowImage.gameObject.SetActive(true);
                indicatorImage.gameObject.SetActive(false);
            }

            // A point behind the camera projects mirrored, so it is flipped through the screen to
            // keep the arrow on the correct side.
            if (iconPos.z < 0)
            {
                iconPos.x = Screen.width - iconPos.x;
                iconPos.y = Screen.height - iconPos.y;
            }

            Vector3 toPos = new Vector3(Screen.width, Screen.height, 0) / 2;
            iconPos -= toPos;

            // After subtracting 90°, cos equals the original sine and sin equals the original
            // cosine. So m is the direction's slope y/x, and cos > 0 means the target lies above
            // centre.
            float angle = Mathf.Atan2(iconPos.y, iconPos.x);
            angle -= 90 * Mathf.Deg2Rad;

            float cos = Mathf.Cos(angle);
            float sin = -Mathf.Sin(angle);

            float m = cos / sin;

            Vector3 screenBounds = toPos * 0.9f;

            // The point is first placed on the top or bottom bound along the slope, then clamped
            // to a side bound if it overshoots.
            if (cos > 0)
            {
                iconPos = new Vector3(screenBounds.y / m, screenBounds.y, 0);
            }
            else
            {
                iconPos = new Vector3(-screenBounds.y / m, -screenBounds.y, 0);
            }

            // Example on a 1920x1080 screen: the bounds are (864, 486). An offset of (400, 100)
            // gives m 0.25 and a top-edge x of 1944, which is clamped to (864, 216) and drawn at
            // (1824, 756).
            if (iconPos.x > screenBounds.x)
            {
                iconPos = new Vector3(screenBounds.x, screenBounds.x * m, 0);
            }
            else if (iconPos.x < -screenBounds.x)
            {
                iconPos = new Vector3(-screenBounds.x, -screenBounds.x * m, 0);
            }

            iconPos += toPos;

            transform.position = iconPos;

            // Rotates the arrow by the original screen angle; an offset of (400, 100) gives about
            // 14°.
            arrowImage.localRotation = Quaternion.Euler(0f, 0f, (angle * Mathf.Rad2Deg) + 90);
        }

        float value = Vector3.Distance(GameController.LocalPlayer.transform.position, target.position);

        // The custom format ".0" keeps one decimal and drops a leading zero: 12.345 gives "12.3"
        // and 0.5 gives ".5".
        distanceValueText.text = value.ToString(".0");

        if (!distanceUnitText.gameObject.activeSelf)
            distanceUnitText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Keeps the indicator's current RGB for all four elements and sets only the alpha, clamped to
    /// 0–1.
    /// </summary>
    private void SetColor(float clampValue)
    {

        var setColor = new Color(imgIndicator.color.r, imgIndicator.color.g, imgIndicator.color.b,
                             Mathf.Clamp01(clampValue));

        imgIndicator.color = setColor;
        imgArrow.color = setColor;
        distanceValueText.color = setColor;
        distanceUnitText.color = setColor;

    }

    public void SetKnowledgeParameters()
    {
        isKnowledgeInfo = true;
        targetType = TargetType.Knowledge;
    }

    public bool CheckTarget(Transform transform)
    {
        if (target == transform)
            return true;

        return false;
    }

    public void ClearColor()
    {
        // Returns early when Init has not run yet, since the images are fetched there.
        if (imgIndicator == null)
            return;

        // Restores the colour the icon had before Init recoloured it, on all four elements.
        if (imgIndicator.color != defaultColor)
        {
            imgIndicator.color = defaultColor;
            imgArrow.color = defaultColor;
            distanceValueText.color = defaultColor;
            distanceUnitText.color = defaultColor;
        }
    }

    public TargetType GetTargetType()
    {
        return targetType;
    }
}

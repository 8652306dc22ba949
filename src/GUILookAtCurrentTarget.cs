/*
 * Points a UI icon toward a world target, like a compass marker kept under the target manager's
 * transform. SetTarget stores the target and type, runs Init to parent and reset the icon, then
 * turns it by a yaw difference computed through TargetManager.Helper. Once isSet is true,
 * FixedUpdate repeats SetTarget every physics step and destroys the icon when its target is gone.
 * RemoveTarget destroys both the target object and the icon, while RemoveTargetMiniMapPin destroys
 * only the icon.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

public class GUILookAtCurrentTarget : MonoBehaviour
{
    float Angle;

    //Цель
    public Transform targetPrefab;

    //Трансформ пользователя
    private Transform player;
    public Image _image;

    public Transform ScallParent;

    private bool isSet = false;

    private TargetType targetType;

    private bool isplayerTarget = false;

    private RectTransform rectTransform;

    float minDistance = 0.1f;   // мин дистанция
    float maxDistance = 200f;   // макс дистанция

    float minDistanceScale = 0.1f; // мин размер иконки
    float maxDistanceScale = 0.75f; // макс размер иконки

    /// <summary>
    /// Reparents the icon under the target manager and resets its local scale and position to the
    /// origin. SetTarget calls this, so it happens on every fixed step while a target is set.
    /// </summary>
    void Init(TargetType _type)
    {
        player = GameController.LocalPlayer.transform;
        rectTransform = GetComponent<RectTransform>();

        transform.SetParent(GameControllerSecond.TargetManager.transform);
        rectTransform.localScale = new Vector3(1, 1, 1);
        GetComponent<RectTransform>().localPosition = Vector3.zero;

        targetType = _type;

    }

    //В FixedUpdate поворачиваем иконку так, чтоб её направление всегда смотрело на маркер цели
    void FixedUpdate()
    {
        if (isSet)
        {
            if (targetPrefab)
                SetTarget(targetPrefab, targetType);

            try
            {
                // Unity's null check is also true for a destroyed object, so destroying the target
                // makes the icon remove itself here.
                if (targetPrefab == null)
                {
                    Destroy(gameObject);
                }
            }
            catch { }
        }
    }

    public void SetTarget(Transform targetTransform, TargetType targetType)
    {
        Init(targetType);

        targetPrefab = targetTransform;
        isSet = true;

        transform.localScale = Vector3.one;

        TargetManager.Helper.LookAt(targetPrefab);

        // Helper's yaw is subtracted from its parent's. For example, a parent yaw of 30 and a
        // Helper yaw of 120 give -90, and the +90 offset below turns that into 0.
        float newZ = TargetManager.Helper.parent.rotation.eulerAngles.y
                - TargetManager.Helper.rotation.eulerAngles.y;

        newZ += 90;

        rectTransform.localRotation = Quaternion.Euler(0, 0, newZ);
    }

    public void RemoveTarget()
    {
        isSet = false;

        try
        {
            if (targetPrefab)
                Destroy(targetPrefab.gameObject);
        }
        catch { }
        try
        {
            if (gameObject)
                Destroy(gameObject);
        }
        catch { }
    }

    public void RemoveTargetMiniMapPin()
    {
        isSet = false;

        try
        {
            if (gameObject)
                Destroy(gameObject);
        }
        catch { }
    }

    public void SetColor(Color _color, bool setInMiniMap = false)
    {
        _image.color = _color;
        isplayerTarget = setInMiniMap;
    }

    public TargetType GetTargetType()
    {
        return targetType;
    }
}

/*
 * Data holder that pairs a target transform with its TargetType, an optional
 * GUILookAtCurrentTarget marker and a colour, all read back through getters. Constructors without
 * a marker leave it null, and those without a colour leave it at (0, 0, 0, 0).
 */
using UnityEngine;
using static UnityEngine.UI.GridLayoutGroup;

public class Target
{
    Transform TargetPoint;
    GUILookAtCurrentTarget GUILookAt;
    TargetType targetType;

     /// <summary>
     /// Indicator.Init reads this only for MapPin targets.
     /// </summary>
     Color color;

    public Color Color { get { return color; } set { color = value; } }
    public Target(Transform _transform, TargetType _type, Color color)
    {
        TargetPoint = _transform;
        targetType = _type;
        this.color = color;
    }

    public Target(Transform _transform, TargetType _type)
    {
        TargetPoint = _transform;
        targetType = _type;
    }

    public Target(Transform _transform, GUILookAtCurrentTarget _GUILookAt, TargetType _type)
    {
        TargetPoint = _transform;
        GUILookAt = _GUILookAt;
        targetType = _type;
    }

    public Target(Transform _transform, GUILookAtCurrentTarget _GUILookAt, TargetType _type, Color color)
    {
        TargetPoint = _transform;
        GUILookAt = _GUILookAt;
        targetType = _type;
        this.color = color;
    }

    /// <summary>
    /// Indicator caches this point in Init and treats a null or destroyed one as a removed target.
    /// </summary>
    public Transform GetTargetPoint()
    {
        return TargetPoint;
    }

    public GUILookAtCurrentTarget GetGUILookAt()
    {
        return GUILookAt;
    }

    public TargetType GetTargetType()
    {
        return targetType;
    }
}

/*
 * Turns this object toward Target whenever LookAtTargetUpdater raises LookEvent, staying
 * subscribed while enabled. With a Helper and some axis flags set, the Helper looks at the target
 * and only the flagged world Euler axes are copied from it. The local rotation is then cut down to
 * its x angle.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// OnEnable also runs in the editor, so the object subscribes and rotates outside play mode.
/// </summary>
[ExecuteInEditMode]
public class LookAtTarget : MonoBehaviour
{
    Transform m_Transform;
    public Transform Helper;
    public bool X, Y, Z;
    Vector3 calculateRotation;
    public Transform Target;

    void OnEnable()
    {
        m_Transform = transform;
        LookAtTargetUpdater.LookEvent += Recal;
    }

    void CalculatePos()
    {
        Helper.LookAt(Target);
        calculateRotation = new Vector3(X ? Helper.rotation.eulerAngles.x : m_Transform.rotation.eulerAngles.x,
           Y ? Helper.rotation.eulerAngles.y : m_Transform.rotation.eulerAngles.y,
           Z ? Helper.rotation.eulerAngles.z : m_Transform.rotation.eulerAngles.z);
    }

    void Recal()
    {
        // With no Helper or no axis flag set, the object simply looks straight at the target.
        if (Helper == null || (!X && !Y && !Z))
        {
            m_Transform.LookAt(Target);
            return;
        }
        CalculatePos();

        m_Transform.rotation = Quaternion.Euler(calculateRotation);
        m_Transform.localRotation = Quaternion.Euler(m_Transform.localRotation.eulerAngles.x, 0, 0);

    }
    private void OnDisable()
    {
        LookAtTargetUpdater.LookEvent -= Recal;
    }
}

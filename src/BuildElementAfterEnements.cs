/*
 * Plays a build sequence. Start launches a coroutine that activates each GbjectSteps entry in
 * turn, waiting FixedDuration after each one. At the third step it also fades in animator layer 1
 * and turns on the sparks object partway through that fade. When the component is disabled, the
 * shared material's color is reset to opaque white.
 */
using System.Collections;
using UnityEngine;

public class BuildElementAfterEnements : MonoBehaviour
{
    public Camera m_Camera;
    public Material m_Material;
    public Transform TargetPos;
    public Animator m_Animator;

    public GameObject[] GbjectSteps;
    public GameObject sparks;

    public float FixedDuration = 2f;

    /// <summary>
    /// Start is public and has a context-menu entry, so it can also be run from the inspector. Each
    /// run starts its own coroutine alongside any already running.
    /// </summary>
    [ContextMenu("Start")]
    public void Start()
    {
        StartCoroutine(TurnOnOnByOne());
    }

    IEnumerator TurnOnOnByOne()
    {
        for (int i = 0; i < GbjectSteps.Length; i++)
        {
            GbjectSteps[i].SetActive(true);
            // Index 2 is the third step. The fade adds 0.03 every 0.1 s, so it takes about 34
            // ticks (roughly 3.4 s) to reach 1. The wait below comes after the fade.
            if (i == 2)
            {
                while (m_Animator.GetLayerWeight(1) < 1)
                {
                    m_Animator.SetLayerWeight(1, m_Animator.GetLayerWeight(1) + 0.03f);
                    // After 14 ticks the weight is 0.42, the first value above 0.4. The
                    // activeInHierarchy check means sparks is switched on only once.
                    if (!sparks.activeInHierarchy && m_Animator.GetLayerWeight(1) > 0.4f)
                    {
                        sparks.SetActive(true);
                    }
                        yield return new WaitForSeconds(0.1f);
                }
            }

            yield return new WaitForSeconds(FixedDuration);

        }
    }

    private void OnDisable()
    {
        // Restores full white with alpha 1, so the material does not stay at a cleared color after
        // this object goes inactive.
        m_Material.color = new Color(1, 1, 1, 1);
    }

    void SetCameraOnNewPos()
    {
        m_Material.color = new Color(0, 0, 0, 0);
        m_Camera.transform.SetParent(TargetPos);
        m_Camera.transform.localPosition = Vector3.zero;
        m_Camera.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}

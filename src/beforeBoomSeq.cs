/*
 * Drives a scripted sequence. Each frame, Update copies the public flags into animator parameters,
 * the skybox exposure and the IK component, starts a camera shake once, and plays or stops a smoke
 * particle system when doEmitSmoke changes. LateUpdate keeps the smoke transforms on the solder
 * tip, activates the cable object on its first call and pins the tool's cable nodes to the tool's
 * anchor transforms.
 */
using EZCameraShake;
using Soldering;
using UnityEngine;

public class beforeBoomSeq : MonoBehaviour
{
    public bool coffeeThrow;
    public bool lookBoom;
    public Animator animator;
    public bool shake;
    private bool shakeStarted = false;
    public CameraShaker cameraShaker;
    public float shakeMag;
    public float shakeRough;
    public float shakeFade;

    public Tool tool;
    public Transform transformForTool;
    public GameObject cableGameobjectToActive;

    public Material m_Skybox;
    public float Exp_Value = 1f;

    public bool doEmitSmoke = true;
    private bool doneEmitSmoke = true;

    public Transform smoke;
    public Transform solderEndSmoke;
    public ParticleSystem smokeParticle;
    public ParticleSystem smokeParticle2;

    public Transform smoke2;
    public bool secondTimePartice;

    private int frameS;


    public bool disableIK;

    private void Start()
    {
        // The second smoke system starts stopped and cleared; only Update's secondTimePartice
        // branch plays it.
        smokeParticle2.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear );
    }

    private int frame;

    /// <summary>
    /// Detaches transformForTool from its parent and moves it to a fixed world position.
    /// </summary>
    public void SetNewPoint()
    {
        transformForTool.SetParent(null);
        transformForTool.position = new Vector3(799, 244.3f, 1008.5f);
        toolMove = true;
    }

    private bool toolMove = false;

    void Update()
    {
        // doneEmitSmoke starts true, matching the default doEmitSmoke, so nothing happens until
        // the flag changes; each change is acted on once.
        if (doEmitSmoke != doneEmitSmoke)
        {
            frameS++;
            {
                // secondTimePartice decides which of the two smoke systems the change applies to.
                if (!secondTimePartice)
                {
                    if (doEmitSmoke)
                    {
                        Debug.Log("start");
                        smokeParticle.Play();
                    }
                    else
                    {
                        smokeParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear );
                    }
                }
                else
                {
                    if (doEmitSmoke)
                    {
                        Debug.Log("start");
                        smokeParticle2.Play();
                    }
                    else
                    {
                        smokeParticle2.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear );
                    }
                }
                

                doneEmitSmoke = doEmitSmoke;
            }
        }

        animator.SetBool("coffeeThrow", coffeeThrow);
        animator.SetBool("lookBoom", lookBoom);
        m_Skybox.SetFloat("_Exposure", Exp_Value);
        // shakeStarted is never reset, so the camera nudge of (0, 0.02, 0.1) and the shake happen
        // at most once.
        if (shake && !shakeStarted)
        {
            shakeStarted = true;
            cameraShaker.transform.position = cameraShaker.transform.position + new Vector3(0, 0.02f, 0.1f);
            cameraShaker.StartShake(shakeMag, shakeRough, shakeFade);
        }

        // Needs an IKScrewdriving component on the animator's GameObject; the flag is copied every
        // frame.
        animator.GetComponent<IKScrewdriving>().disableIK = disableIK;
    }

    /// <summary>
    /// Runs after Update and animation, so the smoke and the cable nodes follow the animated tool
    /// within the same frame.
    /// </summary>
    private void LateUpdate()
    {
        smoke.position = solderEndSmoke.position;
        smoke2.position = solderEndSmoke.position;
        // frame is 0 only on the first LateUpdate, so the cable object is activated once.
        if (frame == 0)
        {
            cableGameobjectToActive.SetActive(true);
            frame++;
        }

        // Nodes 0 and 1 follow the first two anchors, and node 2 follows the third only when that
        // anchor is assigned.
        if (tool.cable != null)
        {
            tool.cable.GetStartNode().transform.position = tool.transformForCable.position;
            tool.cable.CableNodes[1].transform.position = tool.transformForCable2.position;
            if (tool.transformForCable3 != null)
            {
                tool.cable.CableNodes[2].transform.position = tool.transformForCable3.position;
            }
        }
    }
}

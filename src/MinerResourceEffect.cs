/*
 * Reveals a resource when a miner sonar pulse reaches it. Entering the pulse trigger sends the
 * resource color to the sonar, then _EndFade follows the pulse's growth until full size, after
 * which _TransparentMax fades out and everything resets. Start must run first to cache the
 * material and color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class MinerResourceEffect : MonoBehaviour
{
    private Material mat;
    public GameObject resourceObj;
    public MeshRenderer minerMesh;
    private GameObject sonar;
    private float sonarMaxRange;
    private float currentTime;
    private float onOff;
    private float transparentMax = 1f;
    private bool startEffect;
    private Color resourceColor;

    [SerializeField]
        private MinerSonarOperator.ScanType scanType;

    private Vector3 playerPos;

    private void Start()
    {
        // Reading .material gives this renderer its own instance, so these fade values leave other
        // resources alone.
        mat = resourceObj.GetComponent<MeshRenderer>().material;
        mat.SetFloat("_EndFade", 0);
        resourceColor = mat.GetColor("_Color");
        minerMesh.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.MINERDETECTOR)
        {
            sonar = other.gameObject;
            var obj = sonar.GetComponent<ReferenceObjHelper>();
            if (obj == null) return;
            var mso = obj.TargetObj.transform.GetComponent<MinerSonarOperator>();
            PingSonar(mso);
            // A water-only scan still gets the color ping, but combined-type resources show no
            // reveal for it.
            if (mso.ScanningType == MinerSonarOperator.ScanType.WATER_SPOT && scanType == MinerSonarOperator.ScanType.MINER_AND_WATER_SPOT) return;
            sonarMaxRange = mso.maxScale;
            minerMesh.enabled = true;
            startEffect = true;
        }
    }

    private void PingSonar(MinerSonarOperator mso)
    {
        mso.SonarPingedByResource(resourceColor);
    }

    private void Update()
    {
        if (startEffect) EffectVisibility();
    }

    private void EffectVisibility()
    {
        // Lerp clamps its factor to 0..1, so this is the pulse's z scale capped at the range; with
        // range 30 and z 15 the fade is 15.
        float increase = Mathf.Lerp(0f, sonarMaxRange, sonar.transform.localScale.z / sonarMaxRange);
        mat.SetFloat("_EndFade", increase);

        if (sonar.transform.localScale.z / sonarMaxRange >= 1f)
        {
            startEffect = false;
            onOff = transparentMax;
            StartCoroutine(FinishScanning());
            return;
        }
    }

    /// <summary>
    /// Each call lowers alpha by 0.05 after 0.1 s and restarts itself, so from 1 the fade takes
    /// about 20 steps, roughly two seconds.
    /// </summary>
    private IEnumerator FinishScanning()
    {
        yield return new WaitForSeconds(0.1f);
        onOff -= 0.05f;
        mat.SetFloat("_TransparentMax", onOff);

        if (onOff > 0f)
        {
            StartCoroutine(FinishScanning());
        }
        else ResetAll();
    }

    private void ResetAll()
    {
        mat.SetFloat("_EndFade", 0);
        mat.SetFloat("_TransparentMax", transparentMax);
        minerMesh.enabled = false;

    }

}

/*
 * Deploys a parachute on a falling rigidbody. Once per second it polls until the drop point is 10
 * units or less above ground or the body is slower than 1. FixedUpdate then waits for 1 unit or
 * less, or a speed under 1, before swapping the static canopy for the cloth one and zeroing drag.
 * After that the cloth is unparented, the colliders go off and event1 fires; 7 s later the shared
 * material fades and the object deactivates. UnPin skips the height checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class PatachuteSim : MonoBehaviour
{
    
    [field: SerializeField]
    public bool rbVeloActivate { get; set; } = true;
    public Rigidbody rbOvner;
    public List<Cloth> clothComponent = new List<Cloth>();
    public GameObject Colliders;
    public GameObject raycastPoint;
    public GameObject paraSkined;
    public GameObject paraStatic;
    bool heightChecker;
    [SerializeField]
    protected UnityEvent event1;
    float transVal = 1.0f;
    /// <summary>
    /// A single material instance shared by every cloth renderer, so one fade call updates all of
    /// them.
    /// </summary>
    Material tempMat;
   private void Start()
    {
        materialInstance();
        StartCoroutine(CheckHeightStarter());
     
    }

    void FixedUpdate()
    {
        if (heightChecker)
        {
            StartParachute();
        }
    }

    void materialInstance() {

        // Reading .material gives the first renderer its own instance; assigning that instance to
        // the rest makes them share it.
        tempMat = clothComponent[0].GetComponent<SkinnedMeshRenderer>().material;
        for (int i = 0; i < clothComponent.Count; i++)
        {
            clothComponent[i].GetComponent<SkinnedMeshRenderer>().material = tempMat;       
        }
        tempMat.SetFloat("_Transparent", 1.0f);
    }

    IEnumerator CheckHeightStarter() {
        
        yield return new WaitForSeconds(1);
        float Velo= rbOvner.velocity.magnitude;

        if (CalculateHeight() <=10 || RbVelocity()<1)
        {
            heightChecker = true;
        }
        else
        {
            StartCoroutine(CheckHeightStarter());
        }
    }

    public void StartParachute() {
          
        if (CalculateHeight() <= 1 || RbVelocity() < 1) {
            rbOvner.drag = 0;
            for (int i = 0; i < clothComponent.Count; i++)
            {
                clothComponent[i].GetComponent<Cloth>().enabled = true;
                heightChecker = false;
            }

            paraStatic.SetActive(false);
            paraSkined.SetActive(true);

            StartCoroutine(DisableColliders());
        }
    }
    
    float CalculateHeight() {
        float distance;
        RaycastHit hit;
        if (Physics.Raycast(raycastPoint.transform.position, Vector3.down, out hit, 200))
        {
            // Only the vertical gap counts; no hit within 200 units reads as 100, which passes
            // neither height threshold.
            distance = Vector3.Distance(new Vector3(0, raycastPoint.transform.position.y, 0), new Vector3(0, hit.point.y, 0));
        }
        else
        {
            distance = 100;
        }

        return distance;
    }

    float RbVelocity() {
        if (rbVeloActivate)
        {
            return rbOvner.velocity.magnitude;
        }
        else {
            // With velocity checks off, 1000 keeps the speed test from ever passing.
            return 1000;
        }
    }
    [ContextMenu("UnPin")]
    public void UnPin()
    {
        StopAllCoroutines();
        ForceParachute();
        StartCoroutine(DisableColliders());
    }

    IEnumerator DisableColliders() {

        for (int i = 0; i < clothComponent.Count; i++)
        {
            clothComponent[i].transform.SetParent(null);
        }
        yield return new WaitForSeconds(0.5f);

        Colliders.SetActive(false);
        event1.Invoke();

        yield return new WaitForSeconds(7);

        StartCoroutine(MaterialOut());
       

    }

    void ForceParachute() {
        rbOvner.drag = 0;
        paraStatic.SetActive(false);
        paraSkined.SetActive(true);
        heightChecker = false;
    }
    IEnumerator MaterialOut() {
        yield return new WaitForSeconds(0.1f);
        // From 1, dropping 0.03 every 0.1 s takes about 34 steps (roughly 3.4 s) to reach 0, when
        // everything is deactivated.
        transVal -= 0.03f;
        transVal = Mathf.Clamp(transVal, 0, 1);

        tempMat.SetFloat("_Transparent", transVal);
        if (transVal > 0)
        {
            StartCoroutine(MaterialOut());
        }
        else {
            StopAllCoroutines();

            for (int i = 0; i < clothComponent.Count; i++)
            {
                clothComponent[i].gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }
    }
}

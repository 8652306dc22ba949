using UnityEngine;

public class HideByDistance : MonoBehaviour
{
    public GameObject TargetToHideFrom;
    public GameObject hideThisRenderer;
    // distance from the target beyond which the renderer is hidden
    public float hideDistance = 20;

    void Start()
    {
        // An active object with this name must exist at Start, or every distance check throws.
        TargetToHideFrom = GameObject.Find("Male_Player");
        // A random 3–6 s delay spreads the start times of the many instances.
        Invoke("GetSkinnedMesh", Random.Range(3f, 6));
    }

    /// <summary>
    /// The second child must exist. If it does not, GetChild throws, the error is printed, and no
    /// distance checks are ever scheduled.
    /// </summary>
    private void GetSkinnedMesh()
    {
        try
        {
            //we said that we take child for the renderer
            hideThisRenderer = transform.GetChild(1).gameObject;

            //we invoke it so it wait a bit for the game to start
            InvokeRepeating(nameof(CalculateDistance), 1, 3);
        }
        catch (System.Exception e)
        {
            print("Exeption: " + e);
        }
    }

    void CalculateDistance()
    {

        // Runs every 3 s, starting 1 s after scheduling.
        var dis = Vector3.Distance(gameObject.transform.position, TargetToHideFrom.transform.position);

        // we calculte distance everytime, if it's closer than distance from, we make it render, if it's far away we make it not render

        if (dis > hideDistance)
        {
            hideThisRenderer.SetActive(false);
        }
        // At exactly hideDistance neither branch runs, so the current state stays.
        if (dis < hideDistance && !hideThisRenderer.activeSelf)
        {
            hideThisRenderer.SetActive(true);
        }
    }
}

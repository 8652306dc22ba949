/*
 * Builds up heat from repeated Heating calls and catches fire once heat reaches susceptibility.
 * Each call adds 3 and restarts cooling, which removes 1 after a second and then 1 every 2 s. With
 * susceptibility 10, the fourth call ignites unless heat has dropped below 7 before it.
 */
using Evlemex.OpenCoop.Networking;
using UnityEngine;

public class FlammableObject : MonoBehaviour
{
    [Header("Burn them all?")]
    public bool isFireProgressive = true;
    public int susceptibility = 10;

    protected int heatValue = 0;
    protected bool isFire = false;

    public bool IsFire => isFire;
    public virtual void Heating(Vector3 target)
    {
        // Nothing here clears isFire, so once lit, further heating is ignored.
        if(isFire)
            return;

        CancelInvoke(nameof(Cooling));
        heatValue += 3;
        if(heatValue >= susceptibility)
        {
            Fire(target);
        }
        else
        {
            Invoke (nameof(Cooling), 1f);
        }
    }
    protected virtual void Cooling()
    {
        heatValue--;
        if(heatValue > 0)
            Invoke (nameof(Cooling), 2f);
    }

    protected virtual void Fire(Vector3 firePlace)
    {
        heatValue = 0;
        isFire = true; 
        GameObject fire = null;
        // The resource name picks the progressive or the static fire prefab.
        if (isFireProgressive)
        {
            fire = Instantiate(Resources.Load("OgienProgresywny", typeof(GameObject))) as GameObject;
        }
        else
            fire = Instantiate(Resources.Load("OgienStatyczny", typeof(GameObject))) as GameObject;
        
        fire.transform.position = firePlace;
        // Rotation is set while unparented; assigning parent keeps the world pose, so this
        // orientation holds in world space.
        fire.transform.localEulerAngles = new Vector3(0,90,0);
        
        fire.transform.parent = transform;
    }
}

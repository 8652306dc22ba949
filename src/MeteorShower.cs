using UnityEngine;

public class MeteorShower : MonoBehaviour
{
    public GameObject prefab;
    public float radius = 1;
    public int numObjects = 10;

    /// <summary>
    /// Random point on a horizontal disc around this object at its own height. insideUnitCircle's x
    /// and y map to world x and z.
    /// </summary>
    public Vector3 RandomPosition()
    {
        // get a random vector in world/parent space with magnitude of radius
        var addpos = radius * (Vector3)Random.insideUnitCircle;
        return new Vector3(addpos.x + transform.position.x, transform.position.y, addpos.y + transform.position.z);
    }

}

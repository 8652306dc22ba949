/*
 * Shows tutorial arrows along a line. Start activates the arrows one by one, half a second apart.
 * SetupArrows sets the endpoints, and Update lays the spline straight between them and turns each
 * arrow toward the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialArrows : MonoBehaviour
{
    public List<GameObject> Arrows;
    public BezierSpline BezierCurve;
    public List<Transform> ArrowsChild;

    Vector3 startPoint;
    Vector3 endPoint;

    void Start()
    {
        foreach (GameObject Arrow in Arrows)
        {
            ArrowsChild.Add(Arrow.transform.GetChild(0));
        }
        StartCoroutine(SpawnArrows());
    }

    void Update()
    {
        for (int i = 0; i < BezierCurve.points.Length; i++)
        {
            // Spaces the points evenly. With 4 points they sit at 0, 1/4 and 2/4 of the way, and
            // the last point is then set to endPoint.
            BezierCurve.points[i] = startPoint + (endPoint - startPoint) / BezierCurve.points.Length * i;
        }
        BezierCurve.points[BezierCurve.points.Length - 1] = endPoint;
        foreach (GameObject Arrow in Arrows)
        {
            Arrow.transform.LookAt(endPoint);
            // Shrinks each arrow by 2% per frame.
            Arrow.transform.localScale = Arrow.transform.localScale * 0.98f;
        }
    }

    IEnumerator SpawnArrows()
    {
        foreach (GameObject Arrow in Arrows)
        {
            Arrow.SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void SetupArrows(Transform startpoint, Transform endpoint)
    {
        startPoint = startpoint.position;
        endPoint = endpoint.position;
    }
}

/*
 * Forces the y and z scale to fixed ratios of x every frame, in the editor as well; an x of 2
 * gives a y of about 1.27.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestScaler : MonoBehaviour
{
    void Update()
    {
        var scale = transform.localScale;

        transform.localScale = new Vector3(scale.x,
                                           scale.x * 0.6331756f,
                                           scale.x * 0.6599598f);

    }
}

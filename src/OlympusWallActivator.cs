/*
 * Three seconds after being enabled, damps the velocities of this object's children to rest over
 * about fifty frames with the default tick of 0.02. It then removes their Rigidbodies and finally
 * this component.
 */
using System.Collections;
using UnityEngine;

public class OlympusWallActivator : MonoBehaviour
{
    public float lerpTick = 0.02f;
    public float lerp;

    private void OnEnable()
    {
        this.StartCoroutine(this.BeforeStartInstantiate());
    }

    private IEnumerator BeforeStartInstantiate()
    {
        yield return new WaitForSeconds(3f);
        this.lerp = 0;
        while (this.lerp <= 1f)
        {
            // Each child except the last is expected to have a Rigidbody. The factor 1 − lerp
            // shrinks every frame, so damping compounds and reaches about zero at the end.
            for (var i = 0; i < this.transform.childCount - 1; i++)
            {
                var rb = this.transform.GetChild(i).GetComponent<Rigidbody>();
                var lerpTmp = 1.0f - this.lerp;
                rb.velocity = rb.velocity * lerpTmp;
                rb.angularVelocity = rb.angularVelocity * lerpTmp;
            }

            this.lerp += this.lerpTick;
            yield return null;
        }

        for (var i = 0; i < this.transform.childCount - 1; i++)
        {
            Destroy(this.transform.GetChild(i).GetComponent<Rigidbody>());
        }

        Destroy(this.transform.GetComponent<OlympusWallActivator>());
    }
}

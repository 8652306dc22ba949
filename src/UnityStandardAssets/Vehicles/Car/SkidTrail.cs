/*
 * Once the trail's grandparent is gone, schedules its own destruction after m_PersistTime; the
 * trail needs a parent while it checks.
 */
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class SkidTrail : MonoBehaviour
    {
        [SerializeField] private float m_PersistTime;


        private IEnumerator Start()
        {
            while (true)
            {
                yield return null;

                if(transform.parent.parent == null)
                    Destroy(gameObject, m_PersistTime);
            }
        }
    }
}

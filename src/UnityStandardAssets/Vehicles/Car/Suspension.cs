/*
 * After Delay seconds, moves this object each frame to follow the wheel's local z.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class Suspension : MonoBehaviour
    {
        public GameObject wheel;
        public float Delay = 0.3f;
        Transform m_Transform;
        public bool doCalculations;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(Delay);
            m_Transform = transform;
            doCalculations = true;
        }

        void Update()
        {
            if (doCalculations)
            {
                // x and y are pinned to zero, so only the wheel's local z offset carries over.
                m_Transform.localPosition = new Vector3(0, 0, wheel.transform.localPosition.z);
            }
        }
    }
}

using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class Mudguard : MonoBehaviour
    {
        //change an angle of rotation of mudguards when a car turns
        public bool isLeftSide;
        public CarController carController; // Reference to the car controller.
        Quaternion m_OriginalRotation;
        void Start()
        {
            // Taken once so each frame's steering rotation is applied to the original pose instead
            // of building up.
            m_OriginalRotation = transform.localRotation;
        }


        // Update is called once per frame
        void Update()
        {
            // A NaN steer angle leaves the last rotation in place. The left side mirrors the
            // angle.
            if (!float.IsNaN(carController.CurrentSteerAngle))
                transform.localRotation = m_OriginalRotation * Quaternion.Euler(0, isLeftSide ? -1 * carController.CurrentSteerAngle : carController.CurrentSteerAngle, 0);
        }
    }
}

// Stand-in for the bought vehicle-physics kit's PELLANOR.WheelController3D.WheelController: a wheel component that holds whether it touches the ground (set by whatever stands in for the physics; nothing here casts rays).
using UnityEngine;

namespace PELLANOR.WheelController3D
{
    public class WheelController : MonoBehaviour
    {
        public bool isGrounded;
    }
}

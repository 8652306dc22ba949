/*
 * Drops this object onto MapMagic-layer ground by casting a ray down from above it, either when
 * CheckGroundPos is called or when Keypad0 is pressed.
 */
using UnityEngine;

namespace UltimateSurvival
{
    public class GroundLevelFollower : MonoBehaviour
    {
        [SerializeField]
        Transform rootPos;

        public Transform RootPos { get => rootPos; }

        bool isOnGround = false;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Keypad0)) CheckGroundPos();
        }

        public void CheckGroundPos()
        {
            var berth = transform.position;
            // Lifting the object 250 units first lets the 1000-unit downward ray start above
            // terrain that has risen over it; if the ray hits nothing, the object goes back to its
            // original height.
            berth.y += 250;
            transform.position = berth;

            RaycastHit hitInfo;
            if (Physics.Raycast(transform.position,
                transform.TransformDirection(Vector3.down), out hitInfo, 1000,
                LayerMask.GetMask("MapMagic")))
            {
                var newPos = transform.position;
                newPos.y = hitInfo.point.y;
                transform.position = newPos;
            }
            else
            {
                berth.y -= 250;
                transform.position = berth;
            }
        }
    }
}

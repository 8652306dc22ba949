/*
 * Holds the ragdoll's body parts and a separate down pose used to turn the fallen body into a
 * lying posture. Awake pairs each joint in the two blend-order lists with a down-pose transform by
 * name, and gathers the rigidbodies for ResetVelocity. RotateToAnimPos places and turns the down
 * pose over the body, then calls CheckGroundPos on its GroundLevelFollower.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    public class RagdollProp : MonoBehaviour
    {
        [SerializeField] 
        private GameObject downPose;
        [SerializeField]
        private List<RagdollJoint> firstPartsBlendOrder;
        [SerializeField]
        private List<RagdollJoint> secondPartsBlendOrder;
        [SerializeField]
        private Transform centerToHeadPos;
        [SerializeField]
        private Transform cameraTravelPoint;

        private List<Rigidbody> rigidbodies;

        public List<Transform> mainPoseDownParts;
        public Transform centerPoint;
        public Transform headPosition;
        public Transform centerAnglePosition;
        [HideInInspector]
        public GroundLevelFollower downPoseFollower;

        public float duration = 0;

        public RagdollCamera ragdollCam;

        public GameObject DownPose { get { return downPose; } }
        public List<RagdollJoint> FirstPartsBlendOrder { get { return firstPartsBlendOrder; } }
        public List<RagdollJoint> SecondPartsBlendOrder { get { return secondPartsBlendOrder; } }
        public Transform CenterToHeadPos { get { return centerToHeadPos; } }
        public Transform CameraTravelPoint { get { return cameraTravelPoint; } }


        private void Awake()
        {
            List<Transform> transforms = new List<Transform>();
            downPose.GetComponentsInChildren(transforms);
            rigidbodies = new List<Rigidbody>();
            GetComponentsInChildren(rigidbodies);
            // A joint's counterpart is the first down-pose transform whose name contains the joint
            // name plus TT. Entries follow the first list, then the second, and a joint with no
            // match adds null.
            foreach (RagdollJoint mainP in firstPartsBlendOrder)                                        //finds corespondent transforms for animation
            {          
                mainPoseDownParts.Add(transforms.Find(c => c.gameObject.name.Contains(mainP.gameObject.name + "TT")));
            }
            foreach (RagdollJoint mainP in secondPartsBlendOrder)
            {
                mainPoseDownParts.Add(transforms.Find(c => c.gameObject.name.Contains(mainP.gameObject.name + "TT")));
            }
            downPoseFollower = downPose.GetComponent<GroundLevelFollower>();
        }

        //animates transform rotation to straight laying down on back
        public void TransistToLayDownPose()
        {
            // Runs twice because the first pass moves centerToHeadPos to centerPoint, so the
            // second pass aims from that new position toward the head.
            for (int j = 0; j < 2; j++)
            {
                Quaternion targetRotation = Quaternion.LookRotation(headPosition.position - centerToHeadPos.position);
                centerToHeadPos.rotation = targetRotation;
                centerToHeadPos.position = centerPoint.position;

                Vector3 pos = centerToHeadPos.position;
                // The down pose takes the centre's horizontal position but keeps its own height.
                pos.y = downPose.transform.position.y;
                downPose.transform.position = pos;
                Quaternion rot = centerToHeadPos.rotation;
                // Zeroing the quaternion's x and z leaves only a turn about the vertical axis.
                rot.x = 0;
                rot.z = 0;
                downPose.transform.rotation = rot;
            }
        }

        public void ManageColliders(List<RagdollJoint> list, bool activate)
        {
            foreach (RagdollJoint joint in list)
            {
                // Every joint in the list must have a Collider.
                joint.GetComponent<Collider>().enabled = activate;
            }          
        }
        
        public void RotateToAnimPos()
        {
            TransistToLayDownPose();
            downPoseFollower.CheckGroundPos();
        }

        public void ResetVelocity()
        {
            // Clears only linear velocity, for the rigidbodies found in Awake.
            foreach(Rigidbody rb in rigidbodies)
            {
                rb.velocity = Vector3.zero;
            }
        }
    }
}

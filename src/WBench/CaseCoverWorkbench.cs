/*
 * Moves a case cover between its mounted place and a put-off spot using an MKPositionBlender.
 * OnInteraction starts a 1.5 blend in the direction set by isMounted, and Update drives it with a
 * different easing per direction. OnBlendFinished then toggles the listed objects and the parent,
 * and flips isMounted.
 */
using System.Collections.Generic;
using Utils;
using UnityEngine;

namespace WBench
{
    public class CaseCoverWorkbench : MonoBehaviour, IMKBlend
    {
        public Transform PutOffPosition { get => putOffPosition; }
        [SerializeField] private Transform putOffPosition;

        public List<GameObject> Enableondisable;
        public Transform DefaultCasePosition { get => defaultCasePosition; }
        [SerializeField] private Transform defaultCasePosition;

        private Transform previousParent;
        private MKPositionBlender posBlender;

        public CaseWorkbench controller;
 
        public int screwCount = 4;

        public bool isMounted;

        public void Init(CaseWorkbench controller)
        {
            posBlender = new MKPositionBlender();
            posBlender.Init(this);
            isMounted = true;
            previousParent = transform.parent;
            // Detached from its parent so the put-off target stays fixed in the world while the
            // case moves.
            putOffPosition.transform.parent = null;
        }

        /// <summary>
        /// isMounted still holds the state from before the move while the blend runs; Update reads
        /// it to choose the easing.
        /// </summary>
        public void OnInteraction()
        {
            if (isMounted)
            {
                transform.SetParent(previousParent);
                posBlender.InitializeProcess(DefaultCasePosition.position, putOffPosition.position, DefaultCasePosition.rotation, putOffPosition.rotation, 1.5f, transform);
            }
            else
            {
                transform.SetParent(previousParent);
                posBlender.InitializeProcess(putOffPosition.position, DefaultCasePosition.position, putOffPosition.rotation, defaultCasePosition.rotation, 1.5f, transform);
            }
        }

        void Update()
        {
            if (posBlender == null)
            {
                // Guards against Update running before Init; this blender is not given the
                // callback target that Init passes.
                posBlender = new MKPositionBlender();
            }
            if (posBlender.duringProcess && isMounted)
            {
                posBlender.MultiAxisSinCosSin(1f, 1f, 1f);
                posBlender.SimpleRotationSinerp();
            }
            else if (posBlender.duringProcess && !isMounted)
            {
                posBlender.MultiAxisCosSinCos(1f, 1f, 1f);
                posBlender.SimpleRotationCoserp();
            }
        }

        /// <summary>
        /// Objects in Enableondisable become active after the cover is taken off and inactive after
        /// it is put back, because isMounted is read before it flips; a removed cover is
        /// unparented.
        /// </summary>
        public void OnBlendFinished()
        {
            foreach (GameObject obj in Enableondisable)
            {
                obj.SetActive(isMounted);
            }

            if (isMounted)
            {
                transform.SetParent(null);
            }
            else
            {
                transform.SetParent(previousParent);
            }            
            isMounted = !isMounted;
        }
    }
}

/*
 * Moves a cover that is held by a set of screws. Start counts the screws and subscribes
 * RepairFinish to GameEvents.OnBoardRepaired. It also stores the cover's local pose and parent,
 * then the board's world position, before moving the board to the world origin. Each OnUnScrew
 * call counts one screw down; at zero the cover glides to targetPoint. The board then either
 * returns to its stored position or, outside phaseOne, is tweened to its local origin with the
 * zoom camera shown and flipping allowed. RepairFinish glides the cover back, restores the count
 * and returns each screw to its stored local pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using DG.Tweening;

namespace WBench
{
    public class WBCover : MonoBehaviour
    {
        public Transform targetPoint;
        private Vector3 startingPosition;
        private Quaternion startingRotation;
        private Transform parent;
        public GameObject board;
        private Vector3 boardposition;
        public List<ScrewWorkbench> Screws;
        private int screwnumber;
        public bool isMounted = true;
        public ZoomCameraWorkbench ZoomCamera;
        public bool phaseOne = true;
        public WorkbenchTable controller;
        private void Start()
        {
            screwnumber = Screws.Count;
            GameEvents instance = MonoSingleton<GameEvents>.Instance;
            instance.OnBoardRepaired = (UnityAction<string>)System.Delegate.Combine(instance.OnBoardRepaired, new UnityAction<string>(RepairFinish));
            startingPosition = transform.localPosition;
            startingRotation = transform.localRotation;
            parent = transform.parent;
            boardposition = board.transform.position;
            board.transform.position = Vector3.zero;
        }

        public void OnUnScrew()
        {
            screwnumber--;
            if (screwnumber <= 0)
            {
                StartCoroutine(MoveToGlobalPosition(targetPoint.position, targetPoint.rotation));
                isMounted = false;
                if (phaseOne)
                {
                    board.transform.position = boardposition;
                }
                else
                {
                    board.transform.DOLocalMove(Vector3.zero, 3f);
                    ZoomCamera.GetComponent<ZoomCameraWorkbench>().hideCamera = false;
                    controller.boardRotation.canflipglobal = true;
                }
            }
        }

        private void OnDestroy()
        {
            GameEvents instance = MonoSingleton<GameEvents>.Instance;
            // Removing a newly created UnityAction works because delegates compare equal by target
            // and method, so this drops the handler added in Start.
            instance.OnBoardRepaired = (UnityAction<string>)System.Delegate.Remove(instance.OnBoardRepaired, new UnityAction<string>(RepairFinish));
        }

        private void RepairFinish(string ID)
        {
            StartCoroutine(BackToStartringPosition());
            isMounted = true;
            if (phaseOne)
            {
                board.transform.position = Vector3.zero;
            }
            screwnumber = Screws.Count;
            board.transform.position = Vector3.zero;
            foreach (ScrewWorkbench t in Screws)
            {
                t.transform.localPosition = t.localStartingPosition;
                t.transform.localRotation = t.localStartingRotation;
            }
        }

        private IEnumerator BackToStartringPosition()
        {
            // Reparented first, keeping the world pose, so the easing below runs in the original
            // parent's local space.
            transform.SetParent(parent);
            // Each frame covers 1/20 of the remaining distance, so a point 1 unit away is 0.95
            // away after one frame. Unity's Vector3 inequality uses a small tolerance, which lets
            // this loop end.
            while (transform.localPosition != startingPosition)
            {
                transform.localPosition = transform.localPosition + (startingPosition - transform.localPosition) / 20f;
                if (Quaternion.Angle(startingRotation, transform.localRotation) > 1f)
                {
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, startingRotation, 0.6f);
                }
                yield return null;
            }
            // While the cover moves, rotation blends by 0.6 per frame; afterwards it blends by 0.3
            // until it is within 1 degree. At the end both rotation and position are set exactly.
            while (Quaternion.Angle(startingRotation, transform.localRotation) > 1f)
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, startingRotation, 0.3f);
                yield return null;
            }
            transform.localRotation = startingRotation;
            transform.localPosition = startingPosition;
        }

        private IEnumerator MoveToGlobalPosition(Vector3 position, Quaternion rotation)
        {
            // Unlike the return trip, this stops once it is within 0.05 units of the target in
            // world space.
            while ((transform.position - position).magnitude > 0.05f)
            {
                transform.position = transform.position + (position - transform.position) / 20f;
                if (Quaternion.Angle(rotation, transform.rotation) > 1f)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 0.6f);
                }
                yield return null;
            }
            while (Quaternion.Angle(rotation, transform.rotation) > 1f)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 0.3f);
                yield return null;
            }
            transform.rotation = rotation;
            transform.position = position;
            // On arrival the cover goes under the original parent's grandparent; SetParent keeps
            // its world pose.
            transform.SetParent(parent.parent.parent);
        }
    }
}

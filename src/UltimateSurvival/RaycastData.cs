/*
 * Snapshot of one physics raycast hit that finds the InteractableObject and IExamineObject behind
 * the hit collider, searching the collider first and then its parents. The interactable and
 * examinable flags are fixed when the snapshot is built, while type flags such as ObjectIsPlant
 * are rechecked against InteractableObject on every read. Equals treats two snapshots as the same
 * target when they point at the same objects and their distances differ by less than 0.2. ToString
 * lists the set flags as spaced words.
 */
using System.Text;
using System.Text.RegularExpressions;
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;

namespace UltimateSurvival
{
    public class RaycastData
    {
        public bool ObjectIsInteractable { get; private set; }
        public bool ObjectIsDragable => InteractableObject != null && InteractableObject.AsDraggable() != null;
        public bool ObjectIsDeviceCreated => InteractableObject != null && InteractableObject is DeviceCreatedItem;
        public bool ObjectIsPlant => InteractableObject != null && InteractableObject is Plant;
        public bool ObjectIsPlaceForPlant => InteractableObject != null && InteractableObject is PlaceForPlant;
        public bool ObjectIsItemPickup => InteractableObject != null && InteractableObject.AsItemPickup() != null;
        public bool ObjectIsExaminable { get; private set; }

        public bool ObjectIsCable => InteractableObject != null && InteractableObject.AsDragCable() != null;
        
        public GameObject GameObject { get; private set; }
        public InteractableObject InteractableObject { get; private set; }
        public IExamineObject examineObject { get; private set; }
        public RaycastHit HitInfo { get; private set; }


        /// <summary>
        /// Lets callers write if (data) as a plain null check on the reference.
        /// </summary>
        public static implicit operator bool(RaycastData raycastData)
        {
            return raycastData != null;
        }

        /// <summary>
        /// Expects a hit that has a collider, because the collider is read right away.
        /// </summary>
        public RaycastData(RaycastHit hitInfo)
        {
            GameObject = hitInfo.collider.gameObject;

            InteractableObject = hitInfo.collider.GetComponent<InteractableObject>();
            if (InteractableObject)
            {
                // A disabled interactable found on the collider itself yields null, and the
                // parents are not searched in that case.
                if (!InteractableObject.enabled)
                {
                    InteractableObject = null;
                }
            }
            else
            {
                InteractableObject = hitInfo.collider.GetComponentInParent<InteractableObject>();
                if (InteractableObject && InteractableObject.enabled == false)
                {
                    InteractableObject = null;
                }
            }

            ObjectIsInteractable = InteractableObject != null;

            
            
            // Disabled components are not filtered out here, so the search can still find a
            // disabled InteractableObject, which implements IExamineObject. ObjectIsExaminable can
            // then be true while ObjectIsInteractable is false.
            examineObject = hitInfo.collider.GetComponent<IExamineObject>();
            if (examineObject == null)
            {
                examineObject = hitInfo.collider.GetComponentInParent<IExamineObject>();
            }

            ObjectIsExaminable = examineObject != null;
            
            HitInfo = hitInfo;
        }


        public override string ToString()
        {
            var value = new StringBuilder();

            value.AppendLine($"GameObject: {GameObject}");
            value.AppendLine($"distance: {HitInfo.distance}");
            value.AppendLine($"InteractableObject: {InteractableObject}");
            value.AppendLine($"examineObject: {examineObject}");

            AppendLineIfTrue(value, nameof(ObjectIsInteractable), ObjectIsInteractable);
            AppendLineIfTrue(value, nameof(ObjectIsDragable), ObjectIsDragable);
            AppendLineIfTrue(value, nameof(ObjectIsDeviceCreated), ObjectIsDeviceCreated);
            AppendLineIfTrue(value, nameof(ObjectIsPlant), ObjectIsPlant);
            AppendLineIfTrue(value, nameof(ObjectIsPlaceForPlant), ObjectIsPlaceForPlant);
            AppendLineIfTrue(value, nameof(ObjectIsItemPickup), ObjectIsItemPickup);
            AppendLineIfTrue(value, nameof(ObjectIsExaminable), ObjectIsExaminable);
            AppendLineIfTrue(value, nameof(ObjectIsCable), ObjectIsCable);

            return value.ToString();
        }


        private void AppendLineIfTrue(StringBuilder stringBuilder, string valueName, bool value)
        {
            if (value)
            {
                // Inserts a space before an uppercase letter that follows a lowercase one, or
                // before a non-initial uppercase letter followed by a lowercase one. For example,
                // "ObjectIsItemPickup" becomes "Object Is Item Pickup".
                var spaceName = Regex.Replace(valueName, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
                stringBuilder.AppendLine(spaceName);
            }
        }


        public bool Equals(RaycastData data)
        {
            // Compares the objects by identity and allows a small drift in distance. For example,
            // hits at 3.05 and 3.2 differ by 0.15 and count as equal, while 3.0 and 3.25 differ by
            // 0.25 and do not.
            if (GameObject == data.GameObject &&
                InteractableObject == data.InteractableObject &&
                (object)examineObject == data.examineObject &&
                Mathf.Abs(
                    HitInfo.distance
                    - data.HitInfo.distance) < 0.2f)
                return true;
            return false;
        }
    }
}

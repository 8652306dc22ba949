/*
 * Places a sprite a fixed distance in front of the camera, on the line toward a followed
 * transform, and turns it to face along that line so it can show an item being dragged.
 */
using UnityEngine;
using TMPro;

namespace WBench
{
    public class DragableSprite : MonoBehaviour {
        public SpriteRenderer spriteRenderer;
        public TextMeshPro itemName;

        public void ActivateDragable(Sprite sprite, string name)
        {
            spriteRenderer.sprite = sprite;
        }

        public void UpdateDragablePosition(Transform camTransform, Transform followTransform)
        {
            float dist = Vector3.Distance(camTransform.position, followTransform.position);

            // The Lerp factor works out to 0.95/dist, so the sprite lands 0.95 units from the
            // camera; dist 2 gives a factor of 0.475. Lerp clamps its factor, so a target closer
            // than 0.95 puts the sprite on the target itself.
            float dragCoef = (dist - 0.95f) / dist;
            float investedCoef = 1 - dragCoef;
            Vector3 changedPos = Vector3.Lerp(camTransform.position, followTransform.position, investedCoef);

            transform.position = changedPos;
            Vector3 objectPos = followTransform.position - camTransform.position;

            if (objectPos != Vector3.zero)
            {
                Quaternion quaRot = Quaternion.LookRotation(objectPos);
                transform.rotation = quaRot;
            }
        }
    }
}

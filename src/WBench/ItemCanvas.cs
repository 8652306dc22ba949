/*
 * Positions and fills a world-space canvas that describes an item. PreInit stores the camera. Init
 * then scales the canvas, puts it just in front of the camera on the line to the item, turns it to
 * face along that line, and fills in the translated name and the sprite. A supplied default
 * transform overrides that placement. The repair panel is toggled on its own, and HideCanvas turns
 * off both the panel and the whole canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace WBench
{
    public class ItemCanvas : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private Image itemImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private GameObject repairSchedulePanel;
        [SerializeField] private TextMeshProUGUI repairDescription;
        [SerializeField] private float nonDefaultAddition;

        private Camera currentCamera;

        public TextMeshProUGUI NameText { get { return nameText; } }
        public Image ItemImage { get { return itemImage; } }
        public Image BackgroundImage { get { return backgroundImage; } }
        public GameObject RepairSchedulePanel { get { return repairSchedulePanel; } }
        public TextMeshProUGUI RepairDescriptiom { get { return repairDescription; } }
        public float NonDefaultAddition { get { return nonDefaultAddition; } }

        /// <summary>
        /// Must run before Init, which reads the stored camera.
        /// </summary>
        public void PreInit(Camera cam)
        {
            currentCamera = cam;
        }

        public void Init(KeyTranslation translationName, Sprite image, Transform defaultPosition, Vector3 objPosition)
        {
            transform.localScale = new Vector3(0.13f, 0.13f, 0.13f);
            float dist = Vector3.Distance(currentCamera.transform.position, objPosition);

            // The factor 0.25/dist places the canvas 0.25 units from the camera; dist 1 gives a
            // factor of 0.25, and dist 0.2 clamps to the item itself.
            float dragCoef = (dist - 0.25f) / dist;
            float investedCoef = 1 - dragCoef;
            Vector3 changedPos = Vector3.Lerp(currentCamera.transform.position, objPosition, investedCoef);

            transform.position = changedPos;

            Vector3 yOffset = transform.position;
            yOffset.y += 0.01f;
            transform.position = yOffset;

            nameText.text = Language.Get(translationName);
            itemImage.sprite = image;
            Quaternion quaRot = Quaternion.LookRotation(objPosition - currentCamera.transform.position);
            transform.rotation = quaRot;

            // A default anchor replaces the computed position and resets the scale to one, but the
            // rotation facing away from the camera is kept.
            if (defaultPosition != null)
            {
                transform.position = defaultPosition.position;
                transform.localScale = Vector3.one;
            }
        }

        public void ShowRepairDescription(bool show, string description)
        {
            RepairSchedulePanel.SetActive(show);
            repairDescription.text = description;
        }

        public void HideCanvas()
        {
            RepairSchedulePanel.SetActive(false);
            this.gameObject.SetActive(false);
        }
    }
}

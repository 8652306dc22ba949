/*
 * A marker placed on the minimap, drawn as a sprite with a text label. Init or InitFromLoad store
 * its id and the BaseMap it reads icons and colours from. The name, icon and track status setters
 * update the scene objects and then tell the linked list element, if any, to refresh. On destroy
 * the pin reports itself to its list element and to the map. SetSize scales it with the camera
 * size.
 */
using PathologicalGames;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPin : MonoBehaviour
    {
        [SerializeField] protected TextMeshPro textTMP;
        [SerializeField] protected RectTransform textRectTransform;
        [SerializeField] protected SpriteRenderer sprite;
        [SerializeField] protected List<MapPinContextMenuActionType> actionsTypes = new List<MapPinContextMenuActionType>();

        /// <summary>
        /// Starts empty. Set it through TextName so the label and the list entry stay in step.
        /// </summary>
        protected string textName = "";
        [SerializeField] protected Color defaultColor;
        protected TrackButtonColor trackButtonColor;
        protected int iconId;
        protected int id;

        /// <summary>
        /// Base map is important, because element after spawn move on parent then map is inicaze, bocouse
        /// of that element can`t searching for base map with node childe.
        /// </summary>
        protected BaseMap baseMap;

        protected MapPinListElement listElement;

        protected SpecialConditionTracking specialConditionTracking;

        public int Id
        {
            get { return id; }
        }

        public List<MapPinContextMenuActionType> ActionsTypes
        {
            get { return actionsTypes; }
            set { actionsTypes = value; }
        }
        /// <summary>
        /// Saved only when the pin has a list element; MapPinEs2 writes -1 otherwise.
        /// </summary>
        protected int positionInList;

        public string TextName
        {
            get { return textName; }
            // Assigning the property updates the label and the list entry; assigning the field
            // directly would skip both.
            set
            {
                textName = value;
                textTMP.text = textName;
                if (listElement)
                {
                    listElement.UpdateInfo();
                }
            }
        }

        /// <summary>
        /// This setter only stores the value; SetTrackStatus also recolours the sprite and
        /// refreshes the list.
        /// </summary>
        public TrackButtonColor TrackButtonColor
        {
            get { return trackButtonColor; }
            set
            {
                trackButtonColor = value;
            }
        }
        public int IconId
        {
            get { return iconId; }
            set
            {
                iconId = value;
            }
        }

        public SpriteRenderer Sprite
        {
            get { return sprite; }
        }

        public MapPinListElement ListElement
        {
            get { return listElement; }
            set { listElement = value; }
        }

        public int PositionInList {
            get { return positionInList; }
            set { positionInList = value; } }

        public SpecialConditionTracking SpecialConditionTracking
        {
            get { return specialConditionTracking; }
        }

        public void Init(BaseMap baseMap, string initName, SpecialConditionTracking specialConditionTracking, int id)
        {
            this.id = id;
            this.baseMap = baseMap;
            TextName = initName;
            this.specialConditionTracking = specialConditionTracking;
        }

        public void InitFromLoad(BaseMap baseMap, MapPinEs2 fromES2)
        {
            this.id = fromES2.id;
            // baseMap must be set before SetIcon, which looks the sprite up in its database.
            this.baseMap = baseMap;
            TextName = fromES2.name;
            //This must be first.
            transform.parent.position = StandardCords.GetRelativePosition(fromES2.position);
            SetIcon(fromES2.iconId);
            // -1 means the pin has no special tracking. Any other value is cast back to its
            // tracking type, and that condition configures this pin.
            if (fromES2.specialConditionTracking != -1)
            {
                specialConditionTracking = SpecialConditionTracking.GetConditionByType((SpecialConditionTrackingType)fromES2.specialConditionTracking);
                specialConditionTracking.ConfigureMapPin(this);
            }
        }

        public void SetTrackStatus(TrackButtonColor trackButtonColor)
        {
            this.trackButtonColor = trackButtonColor;
            // The colour comes from the map's database, so baseMap must be set first.
            sprite.color = baseMap.MiniMapDatabase.SearchTargetColor(trackButtonColor);
            if (listElement)
            {
                listElement.UpdateInfo();
            }
        }

        public void SetIcon(int iconId)
        {
            this.iconId = iconId;
            sprite.sprite = baseMap.MiniMapDatabase.SearchIcon(iconId);
            if (listElement)
            {
                listElement.UpdateInfo();
            }
        }

        private void OnDestroy()
        {
            // The list element and the map are each told about the destruction, and only if they
            // are present.
            if (listElement != null)
            {
                listElement.RemoveElementFromDestroyPin();
            }
            if (baseMap != null)
            {
                baseMap.RemoveElementFromDestroyPin(this);
            }
        }

        public UnityAction OnMapPinRemoved;

        public void SetSize(float cameraSize)
        {
            // Scale grows linearly with camera size: 60 gives about 1 and 30 gives about 0.5, and
            // z keeps the pin's current value. The label uses the same factor and sits at 17 times
            // the x scale along x, which is 8.5 at size 30.
            transform.localScale = new Vector3(0.016666668f  * cameraSize, 0.016666668f * cameraSize, transform.localScale.z);
            textTMP.transform.localScale = new Vector3(0.016666668f * cameraSize, 0.016666668f * cameraSize, transform.localScale.z);
            textRectTransform.anchoredPosition = new Vector2(17f * transform.localScale.x, textRectTransform.anchoredPosition.y);

        }
    }
}

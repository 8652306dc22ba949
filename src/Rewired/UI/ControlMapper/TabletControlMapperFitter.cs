/*
 * Fits the control mapper to the screen's aspect ratio. It picks the serialized break point whose
 * ratio lies closest to the current one, then applies that break point's reference resolution,
 * canvas size and position. OnEnable caches the scaler, runs an initial pass, forces a scaler
 * refresh and sets the canvas scale. After that, Update repeats the fitting whenever the screen
 * width or height changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired.Utils;

namespace Rewired.UI.ControlMapper {
    
    [RequireComponent(typeof(CanvasScalerExt))]
    public class TabletControlMapperFitter : MonoBehaviour {
        [System.Serializable]
        private class BreakPoint {
            [SerializeField] public string name;
            [SerializeField] public float screenAspectRatio;
            [SerializeField] public Vector2 referenceResolution;
            [SerializeField] public Vector2 mapperSizesDelta;
            [SerializeField] public Vector2 mapperPos;
        }
        [SerializeField] private Vector3 scaleFactor;
        [SerializeField] private BreakPoint[] breakPoints;
        [SerializeField] private RectTransform mapperCanvas;

        private CanvasScalerExt canvasScaler;

        /// <summary>
        /// Last seen screen size; starting at zero makes the first Update run a fit.
        /// </summary>
        private int screenWidth;
        private int screenHeight;


        void OnEnable() {
            
            // Must be assigned before Update, which reaches UpdateSizeAndPos and reads the scaler.
            canvasScaler = this.GetComponent<CanvasScalerExt>();
            Update();
            canvasScaler.ForceRefresh(); // Have to force-refresh first because CanvasScalerExt doesn't actually refresh unless enabled
            mapperCanvas.localScale = this.scaleFactor;
            UpdateSizeAndPos();
        }

        void Update() {
            // Check for resizing
            if(Screen.width != screenWidth || Screen.height != screenHeight) {
                screenWidth = Screen.width;
                screenHeight = Screen.height;
                UpdateSizeAndPos();
            }
        }

        void UpdateSizeAndPos() {
            // Break points apply only when the scaler scales with screen size; other modes leave
            // the layout untouched.
            if(canvasScaler.uiScaleMode != CanvasScaler.ScaleMode.ScaleWithScreenSize) return;
            // Also keeps the index lookup from reading an empty array.
            if(breakPoints == null || breakPoints.Length == 0) return;
            
            canvasScaler.referenceResolution = breakPoints[GetClosestBreakPointIndex()].referenceResolution;
            mapperCanvas.sizeDelta = breakPoints[GetClosestBreakPointIndex()].mapperSizesDelta;
            mapperCanvas.localPosition = breakPoints[GetClosestBreakPointIndex()].mapperPos;
        }

        int GetClosestBreakPointIndex() {
            float aspectRatio = Screen.width / (float)Screen.height;
            float aspectDiff = float.PositiveInfinity;
            // Stays 0 when every break point is skipped, so the first one is used.
            int index = 0;
            for(int i = 0; i < breakPoints.Length; i++) {
                float diff = Mathf.Abs(aspectRatio - breakPoints[i].screenAspectRatio);
                // Example: a 16:9 screen (1.78) against a 0.5 break point gives a diff of 1.28,
                // which exceeds 0.5, so that break point is skipped unless IsNear holds for it.
                if(!MathTools.IsNear(breakPoints[i].screenAspectRatio, 0.01f) && diff > breakPoints[i].screenAspectRatio) continue; // exclude non-horizontal layouts
                // Strict comparison keeps the earlier break point on ties.
                if(diff < aspectDiff) {
                    aspectDiff = diff;
                    index = i;
                }
            }
            return index;
        }
    }
}

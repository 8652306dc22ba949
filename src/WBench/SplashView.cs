/*
 * Plays the monitor's start-up splash. While active it spins the loading icon at 125 degrees per
 * second. Once more than duration seconds have passed since Start, it calls OnSplashFinished on
 * the controller given to Init, which hides the splash.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class SplashView : MonoBehaviour
    {
        public Image OverlayImage => overlayImage;

        public Image LoadingIcon => loadingIcon;

        [SerializeField] private Image overlayImage;
        [SerializeField] private Image loadingIcon;
        public float duration;
        float currentTime;
        WorkbenchUIController controller;
        public void Init(WorkbenchUIController controller)
        {
            this.controller = controller;
        }

        void Start()
        {
            currentTime = 0;
        }

        // Update is called once per frame
        void Update()
        {
            loadingIcon.transform.Rotate(0, 0, Time.deltaTime * 125);
            currentTime += Time.deltaTime;
            if (currentTime > duration)
            {
                controller.OnSplashFinished();
            }
        }
    }
}

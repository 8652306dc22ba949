/*
 * Touchscreen GUI singleton that exposes the canvas and local player and forwards the
 * selection-keeper mouse check to the main GUIController.
 */
using UltimateSurvival.GUISystem;
using UnityEngine;
using UltimateSurvival;

public class GUIControllerTouchscreen : MonoSingleton<GUIControllerTouchscreen>
{
    [Header("Setup")]
    [SerializeField]
    Canvas m_Canvas;
    [SerializeField]
    Camera m_GUICamera;

    public PlayerEventHandler Player { get; private set; }

    public Canvas Canvas { get { return m_Canvas; } }
    
    public GUIController controllerGUI;

    public bool MouseOverSelectionKeeper()
    {
        return controllerGUI.MouseOverSelectionKeeper();
    }
    void Awake()
    {
        Player = GameController.LocalPlayer;

        #region autosetup
        // Fills unassigned fields: the camera is searched among the named root's children,
        // inactive ones included, and the controller falls back to the GUIController singleton.
        if (!m_GUICamera) {
            m_GUICamera = GameObject.Find("TouchscreenCameraRoot").GetComponentInChildren<Camera>(true);
        }
        if (!controllerGUI) {
            controllerGUI = GUIController.Instance;
        }
        #endregion
    }
}

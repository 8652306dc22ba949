using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's message panel. ShowPanel writes a translated message into it; ClosePanel (also
/// the close button) hides it and raises OnClosePanel, which tutorial steps use to move on. The
/// panel can sit in the middle of the screen or at its side.
/// </summary>
public class TutorialPanels : MonoBehaviour
{
    public static TutorialPanels instance;

    /// <summary>
    /// Raised each time the panel is closed. Handlers may unsubscribe while it runs.
    /// </summary>
    public static event Action OnClosePanel;

    public Button closeButton;

    [SerializeField] private GameObject panel;
    [SerializeField] private RectTransform panelRect;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private Vector2 sidePosition;

    private Vector2 centerPosition;
    private bool centerKnown;

    public bool IsOpen { get; private set; }

    private void Awake()
    {
        instance = this;
        KeepCenter();
        if (closeButton != null)
            closeButton.onClick.AddListener(ClosePanel);
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    private void KeepCenter()
    {
        if (centerKnown || panelRect == null)
            return;
        centerPosition = panelRect.anchoredPosition;
        centerKnown = true;
    }

    public void ShowPanel(KeyTranslation message)
    {
        IsOpen = true;
        if (panel != null)
            panel.SetActive(true);
        if (messageText != null)
            messageText.text = Language.Get(message);
    }

    public void ClosePanel()
    {
        IsOpen = false;
        if (panel != null)
            panel.SetActive(false);
        OnClosePanel?.Invoke();
    }

    public void ResetToCenter()
    {
        SwitchToSide(false);
    }

    /// <summary>
    /// true moves the panel to its side position, false back to where the scene placed it.
    /// </summary>
    public void SwitchToSide(bool toSide)
    {
        if (panelRect == null)
            return;
        KeepCenter();
        panelRect.anchoredPosition = toSide ? sidePosition : centerPosition;
    }
}

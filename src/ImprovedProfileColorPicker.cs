/*
 * Picks a colour from the palette image's sprite texture and raises OnColorPicked with it, using
 * either the mouse or a gamepad-driven cursor. A mouse click, or a drag once the pointer has
 * entered, turns the pointer into 0 to 1 texture coordinates and samples that pixel. In gamepad
 * mode, Update moves a cursor object with the stick, clamps it to the palette and samples under it
 * on submit. MainButtonClick enters gamepad mode, and OnCancel or OnCancelForce leave it. The
 * corner array and the width and height fields are shared state that UpdatePalletePosAndSize
 * refreshes before each sample.
 */
using System;
using Evlemex.OccupyMars.UI.ChangePanel;
using Rewired;
using Sirenix.OdinInspector;
using UltimateSurvival;
using UltimateSurvivalMod;
using static UltimateSurvivalMod.GameControllerSecond;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImprovedProfileColorPicker : 
    MonoBehaviour,
    IDragHandler,
    IEventSystemHandler,
    IPointerEnterHandler,
    IPointerExitHandler,
    IPointerClickHandler,
    IUICancelElement
{
    [Serializable]
    public class ColorEvent : UnityEvent<Color>
    {
    }

    /// <summary>
    /// GetLocalCorners and GetWorldCorners fill this array as bottom-left, top-left, top-right,
    /// bottom-right, so index 0 is the minimum corner and index 2 is the maximum.
    /// </summary>
    [SerializeField] private Vector3[] imageCorners = new Vector3[4];

    [SerializeField] private Color selectedColor;

    public ColorEvent OnColorPicked = new();

    private bool isOverGui = false;

    private bool isGuiSelectedGamepad = false;

    [SerializeField] private float joystickSensitivityFactor;

    [SerializeField] private GameObject overColorsCursor;

    [SerializeField] private Selectable lastSelectedObject;

    [SerializeField] private Vector2 localCursoPos;

    [SerializeField] private float paletteWidth;

    [SerializeField] private float paletteHeight;

    [SerializeField] private RectTransform rectPallete;

    [SerializeField] private bool useLocalCorners;

    void Start()
    {
        Init();
    }

    private void Init()
    {
        UpdatePalletePosAndSize();
        overColorsCursor.SetActive(false);
    }

    public void UpdatePalletePosAndSize()
    {
        if(useLocalCorners)
            rectPallete.GetLocalCorners(imageCorners);
        else
            rectPallete.GetWorldCorners(imageCorners);

        // With corners at x 100 and 300 the width is 200, and the UV conversions divide by that.
        paletteWidth = imageCorners[2].x - imageCorners[0].x;
        paletteHeight = imageCorners[2].y - imageCorners[0].y;
    }

    Vector2 GetPointerUVPositionGamepad()
    {
        UpdatePalletePosAndSize();
        // The cursor is brought into the palette's local space only when the corners are local, so
        // the cursor and the corners are measured in the same space.
        Vector3 cursorPos = useLocalCorners
            ? rectPallete.InverseTransformPoint(overColorsCursor.transform.position)
            : overColorsCursor.transform.position;
        // Example: corners from x 100 to 300 with the cursor at 250 give relativeX 0.75.
        float relativeX = (cursorPos.x - imageCorners[0].x) / paletteWidth;
        float relativeY = (cursorPos.y - imageCorners[0].y) / paletteHeight;

        return new Vector2(relativeX, relativeY); 
    }

    Vector2 GetPointerUVPosition()
    {
        UpdatePalletePosAndSize();

        float relativeX;
        float relativeY;

        if (useLocalCorners)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectPallete, Input.mousePosition, Camera.main, out Vector2 _mousePos);

            relativeX = (_mousePos.x - rectPallete.offsetMin.x) / (rectPallete.offsetMax.x - rectPallete.offsetMin.x);
            relativeY = (_mousePos.y - rectPallete.offsetMin.y) / (rectPallete.offsetMax.y - rectPallete.offsetMin.y);

        }
        else
        {
            relativeX = (Input.mousePosition.x - imageCorners[0].x) / paletteWidth;
            relativeY = (Input.mousePosition.y - imageCorners[0].y) / paletteHeight;
        }

        return new Vector2(relativeX, relativeY);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isOverGui)
        {
            selectedColor = GetColor(GetPointerUVPosition());
            OnColorPicked.Invoke(selectedColor);
        }
    }

    Color GetColor(Vector2 pos)
    {
  
        // GetPixelBilinear takes normalized coordinates, so the 0 to 1 values from the UV methods
        // map straight onto the texture.
        Color color = GetComponent<Image>().sprite.texture.GetPixelBilinear(pos.x, pos.y);
        color.a = 1.0f; //for somereason, when reading the pixel with getpixelbilinear it can't return the correct alpha it seems. So we just set it to 1
        return color;
        
    }

    /// <summary>
    /// The gamepad work runs only while the last device used was a joystick and MainButtonClick has
    /// turned gamepad selection on.
    /// </summary>
    private void Update()
    {
        //Gamepad usage
        if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick && isGuiSelectedGamepad)
        {
            UpdatePalletePosAndSize();

            if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)
            {
                if (GameControllerSecond.RewiredInput.inputVarUI.submit == true)
                {
                    selectedColor = GetColor(GetPointerUVPositionGamepad());
                    OnColorPicked.Invoke(selectedColor);
                }

                if (GameControllerSecond.RewiredInput.inputVarUI.horizontal != 0
                 || GameControllerSecond.RewiredInput.inputVarUI.vertical != 0)
                {
                    // Each frame the axis is non-zero, the cursor moves by the stick value times
                    // the sensitivity factor.
                    localCursoPos.x += GameControllerSecond.RewiredInput.inputVarUI.horizontal * joystickSensitivityFactor;
                    localCursoPos.y += GameControllerSecond.RewiredInput.inputVarUI.vertical * joystickSensitivityFactor;
                    ConstrainPointerPos();
                    overColorsCursor.transform.localPosition = localCursoPos;
                }
            }

        }
    }
    public void ConstrainPointerPos()
    {
        // This overwrites the shared width and height fields with half the rect size. They hold
        // full sizes again only after UpdatePalletePosAndSize runs, which both sampling paths call
        // first.
        paletteWidth = rectPallete.rect.width / 2;
        paletteHeight = rectPallete.rect.height / 2;

        // Clamping is centred on the local origin: a 200 by 100 rect keeps x between -100 and 100
        // and y between -50 and 50.
        localCursoPos.x = Mathf.Clamp(localCursoPos.x, -1 * paletteWidth, paletteWidth);
        localCursoPos.y = Mathf.Clamp(localCursoPos.y, -1 * paletteHeight, paletteHeight);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        UpdatePalletePosAndSize();
        // OnDrag samples colours only while this flag is set, so a drag is ignored until the
        // pointer has entered the palette.
        isOverGui = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOverGui = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        UpdatePalletePosAndSize();

        selectedColor = GetColor(GetPointerUVPosition());
        OnColorPicked.Invoke(selectedColor);
    }

    #region IUInputElements
    /// <summary>
    /// Enters gamepad picking. It clears upward navigation from the button, shows the cursor and
    /// registers this element in the selectable queue at level 2, so cancel input is routed here.
    /// </summary>
    public void MainButtonClick()
    {
        //Gamepad usage
        if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)
        {
            UpdatePalletePosAndSize();

            //Disable current lobby object to change GUI nav
            GetComponent<Button>().SetNavigationUp(null);//esli nazat knopku vvod
            isGuiSelectedGamepad = true;
            overColorsCursor.SetActive(true);
            
            MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);
        }
        
    }

    #endregion
    #region IUICancelElement
    /// <summary>
    /// Leaves gamepad picking and returns navigation and selection to lastSelectedObject. It always
    /// reports the cancel as handled and never asks for its own removal.
    /// </summary>
    public bool OnCancel(out bool removeElement)
    {
        removeElement = false;

        //Gamepad usage
        if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)
        {
            GetComponent<Button>().SetNavigationUp(lastSelectedObject);
            isGuiSelectedGamepad = false;

            overColorsCursor.SetActive(false);

            MasterChangePanel.RemoveFromSelectableQueue(2);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lastSelectedObject.gameObject);//esli v vybere fonov nazat esc
        }
        return true;
    }

    /// <summary>
    /// Unlike OnCancel, this leaves the selectable queue and the current selection untouched.
    /// </summary>
    public void OnCancelForce()
    {
        //Gamepad usage
        if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)
        {
            GetComponent<Button>().SetNavigationUp(lastSelectedObject);
            isGuiSelectedGamepad = false;
            overColorsCursor.SetActive(false);
        }
    }

    /// <summary>
    /// Scroll input is never consumed by this element.
    /// </summary>
    public bool OnScrollVertical(float value)
    {
        return false;

    }

    public bool OnScrollHorizontal(float value)
    {
        return false;

    }

    /// <summary>
    /// No first selectable is offered.
    /// </summary>
    public GameObject GetFirstSelected()
    {
        return null;

    }
    #endregion
}

/*
 * One context-menu entry built on Button. SetInfo stores the action type and two callbacks, then
 * sets the localized label and gamepad input name for that action. A click forwards to
 * optionClicked, and a value chosen in a counter menu forwards to optionClickedFromCounterMenu.
 * SetSizeScale scales the size captured in Awake.
 */
using System;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class UIContextMenuOption : Button
{
    [SerializeField] protected RectTransform rectTransform;
    [SerializeField] protected TextMeshProUGUI text;
    [SerializeField] protected Transform rightCenterPoint;
    [SerializeField] protected ShowGamepadIconText gamepadIconText;
    protected ContextMenuActionType actionType;
    /// <summary>
    /// Size at Awake, used as the base for every scaling.
    /// </summary>
    protected Vector2 defaultSize;
    protected OptionClicked optionClicked;
    protected OptionClickedFromCounterMenuDelegate optionClickedFromCounterMenu;

    protected override void Awake()
    {
        base.Awake();
        // Captured once, so repeated SetSizeScale calls do not compound. Vector2 multiplication is
        // per component: a default of 200x40 scaled by (1.5, 1) becomes 300x40.
        defaultSize = rectTransform.sizeDelta;
    }

    public void SetSizeScale(Vector2 scale)
    {
        rectTransform.sizeDelta = defaultSize * scale;
    }

    public void SetInfo(ContextMenuActionType actionType,
        OptionClicked optionClicked, OptionClickedFromCounterMenuDelegate optionClickedFromCounterMenu)
    {
        this.actionType = actionType;
        this.optionClicked = optionClicked;
        this.optionClickedFromCounterMenu = optionClickedFromCounterMenu;
        // Only DROP, SPLIT and TRANSFER get an input name; the other listed actions clear it. A
        // value not listed here leaves the text and input name from the previous call.
        switch (actionType)
        {
            case ContextMenuActionType.DROP:
                text.text = Language.Get(KeyTranslation.Drop);
                gamepadIconText.InputName = "#UIDropButton#";
                break;
            case ContextMenuActionType.SPLIT:
                text.text = Language.Get(KeyTranslation.Split);
                gamepadIconText.InputName = "#UISplitButton#";
                break;
            case ContextMenuActionType.CONSUME:
                text.text = Language.Get(KeyTranslation.Consume);
                gamepadIconText.InputName = "";
                break;
            case ContextMenuActionType.USE:
                text.text = Language.Get(KeyTranslation.Use);
                gamepadIconText.InputName = "";
                break;
            case ContextMenuActionType.EQUIP:
                text.text = Language.Get(KeyTranslation.Equip);
                gamepadIconText.InputName = "";
                break;
            case ContextMenuActionType.UNEQUIP:
                text.text = Language.Get(KeyTranslation.Unequip);
                gamepadIconText.InputName = "";
                break;
            case ContextMenuActionType.TRANSFER:
                text.text = Language.Get(KeyTranslation.Transfer);
                gamepadIconText.InputName = "#UITransferModifier#+#UISubmit#";
                break;
            case ContextMenuActionType.TRANSFER_ALL:
                text.text = Language.Get(KeyTranslation.TransferAll);
                gamepadIconText.InputName = "";
                break;
            case ContextMenuActionType.OPEN:
                text.text = Language.Get(KeyTranslation.Open);
                gamepadIconText.InputName = "";
                break;
            case ContextMenuActionType.REPAIR:
                text.text = Language.Get(KeyTranslation.RepairToolDurability);
                gamepadIconText.InputName = "";
                break;
        }

        // Re-initialized after InputName changes, then refreshed for the last used device so the
        // shown icon matches the new input.
        gamepadIconText.ResetInitialization();
        gamepadIconText.OnControllerLastUseChange(PadDetector.Instance.GetLastUsedDevice());
    }

    public void OnButtonClick()
    {
        // Always passes a count of 0, together with rightCenterPoint's world position and this
        // option.
        optionClicked(actionType, 0, rightCenterPoint.position, this);
    }

    /// <summary>
    /// Virtual so subclasses can change how a counter value is forwarded.
    /// </summary>
    public virtual void OptionClickedFromCounterMenu(int value)
    {
        optionClickedFromCounterMenu(actionType, value);
    }
    
    /// <summary>
    /// The receiver gets the action, a count, a world position and the option that raised it.
    /// </summary>
    public delegate void OptionClicked(ContextMenuActionType actionType, int count, Vector3 position, UIContextMenuOption fromOption);

    public delegate void OptionClickedFromCounterMenuDelegate(ContextMenuActionType actionType, int value);
}

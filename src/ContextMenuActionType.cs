/// <summary>
/// Sixteen context menu actions with implicit values from DROP at 0 to NONE, the last, at 15.
/// </summary>
public enum ContextMenuActionType
{
    DROP,
    SPLIT,
    CONSUME,
    EQUIP,
    TRANSFER,
    TRANSFER_ALL,
    UNEQUIP,
    USE,
    OPEN,
    REPAIR,
    DRAG,
    EAT,
    DRINK,
    READ,
    SURVEY,
    NONE
}

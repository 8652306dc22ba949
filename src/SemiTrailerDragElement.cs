/*
 * A drag slot holding at most one ShredderSemiTrailer, plus a SavedValue snapshot the container
 * compares against when placing trailers. SetItem stores a trailer, or builds a new one from a
 * SemiTruckType, and calls Refresh. Refresh shows the icon and its shadow only while a trailer is
 * present, taking the sprite from the inventory database by a fixed item name per type.
 * GetDragTemplate clones the slot as a translucent image for dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

public class SemiTrailerDragElement : UIDragElement<SemiTrailerDragContainer, SemiTrailerDragElement>
{
    #region Members

    [SerializeField] private Image icon = null;
    [SerializeField] private Image iconShadow = null;
    protected ShredderSemiTrailer semiTrailer = null;
    protected ShredderSemiTrailer savedValue = null;
    #endregion

    #region Properties

    /// <summary>
    /// Indicates whether there is an item.
    /// </summary>
    public override bool HasItem
    {
        get
        {
            if (semiTrailer != null)
            {
                return true;
            }
            else
            {
                return false;

            }
        }
    }

    /// <summary>
    /// The current item.
    /// </summary>
    public ShredderSemiTrailer SemiTrailer
    {
        get { return semiTrailer; }
        set { semiTrailer = value; }
    }

    public Image Icon
    {
        get { return icon; }
    }

    public ShredderSemiTrailer SavedValue
    {
        get { return savedValue; }
        set { savedValue = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies all critical values from 'this' to another drag element instance.
    /// </summary>
    /// <param name="toCopy">To copy.</param>
    public override void Copy(ref SemiTrailerDragElement toCopy)
    {
        // The trailer reference and icon sprite go to the copy; SavedValue and the shadow sprite
        // do not.
        base.Copy(ref toCopy);
        toCopy.semiTrailer = this.semiTrailer;
        toCopy.icon.sprite = this.icon.sprite;
    }

    /// <summary>
    /// Refreshes all graphics to display the item attributes.
    /// </summary>
    public override void Refresh()
    {
        // Without an icon the method returns before messageRefreshed is sent.
        if (icon == null) { return; }

        icon.enabled = HasItem;

        if(iconShadow)
        {
            iconShadow.enabled = HasItem;
        }

        if (icon.enabled)
        {
            ItemData itemData = null;
            // Each trailer type maps to one database item name. A type with no case here leaves
            // itemData null, so the previous sprite stays in place.
            switch (semiTrailer.semiType)
            {
                case Trailer.SemiTruckType.Container:
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("SemiTContainer", out itemData);
                    break;
                case Trailer.SemiTruckType.Tipper:
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("SemiTTipper", out itemData);
                    break;
                case Trailer.SemiTruckType.Tank:
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("SemiTTank", out itemData);
                    break;
                case Trailer.SemiTruckType.Tank3in1:
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("SemiTTank3In1", out itemData);
                    break;
            }

            if(itemData != null)
            {
                icon.sprite = itemData.Icon;
                if(iconShadow)
                {
                    iconShadow.sprite = itemData.Icon;
                }
            }
            
        }

        // Listeners get this element after every refresh that has an icon, whether the slot is
        // empty or not.
        messageRefreshed.Send(this);
    }

    /// <summary>
    /// Returns drag template.
    /// </summary>
    public RectTransform GetDragTemplate(float alpha)
    {
        // Instantiate clones the whole GameObject. The clone's component is disabled, its
        // background image hidden and its icon forced on, and a new CanvasGroup sets its alpha,
        // e.g. 0.5 for half transparent. Nothing here destroys the clone.
        SemiTrailerDragElement dragElement = Instantiate(this);
        dragElement.enabled = false;
        dragElement.image.enabled = false;
        dragElement.icon.enabled = true;
        dragElement.gameObject.AddComponent<CanvasGroup>().alpha = alpha;
        return dragElement.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Unity callback method.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Outside play mode the icon is left untouched. In play mode the icon starts hidden, and
        // Refresh then shows it only if a trailer is already set.
        if (!Application.isPlaying) { return; }

        icon.enabled = false;

        // Refresh it
        Refresh();
    }

    /// <summary>
    /// Sets the new item.
    /// </summary>
    /// <param name="semiTrailer">The new item.</param>
    public void SetItem(ShredderSemiTrailer semiTrailer)
    {
        // Passing null empties the slot; Refresh updates the icon either way.
        this.SemiTrailer = semiTrailer;
        this.Refresh();
    }

    /// <summary>
    /// Sets the new item.
    /// </summary>
    public ShredderSemiTrailer SetItem(Trailer.SemiTruckType semiTrailer)
    {
        // Builds a new default trailer of the given type instead of reusing one; any other value
        // empties the slot. The new instance, or null, is returned.
        switch (semiTrailer)
        {
            case Trailer.SemiTruckType.Container:
                SemiTrailer = new ShredderSemiContainer();
                break;
            case Trailer.SemiTruckType.Tank:
                SemiTrailer = new ShredderSemiTank();
                break;
            case Trailer.SemiTruckType.Tank3in1:
                SemiTrailer = new ShredderSemiTank3In1();
                break;
            case Trailer.SemiTruckType.Tipper:
                SemiTrailer = new ShredderSemiTipper();
                break;
            default:
                SemiTrailer = null;
                break;
        }
        
        this.Refresh();

        return SemiTrailer;
    }

    /// <summary>
    /// Indicates whether slot can have item dragged.
    /// </summary>
    public bool AllowsItem()
    {
        // A slot accepts drags only while its container allows swapping and is interactable.
        if (!parent.AllowSwap || !Parent.Interactable)
        {
            return false;
        }
      
        return true;
    }

    #endregion
}

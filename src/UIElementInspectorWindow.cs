/*
 * Drives a pop-up inspector window that shows details for one drag element from a UIDragContainer.
 * Call SetInfo before Open, since Open reads the inspected element's container for its queue
 * level, scale and on-screen area. Opening and delayed closing run as coroutines on
 * GameControllerSecond.Instance, each guarded by its own Coroutine field so only one of each runs.
 * While open, the window is moved under the container's on-screen rect and registered for cancel
 * handling. Closing sends it back to its original parent through the window's close callback.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI;

public class UIElementInspectorWindow<TContainer, TDragElement> : MonoBehaviour, IUICancelElement where TContainer : UIDragContainer<TContainer, TDragElement> where TDragElement : UIDragElement<TContainer, TDragElement> {
    [SerializeField] protected Window window;
    [SerializeField] protected RectTransform rectTransform;

    /// <summary>
    /// Set only through SetInfo; Open dereferences it and its Parent without a null check.
    /// </summary>
    protected TDragElement inspectedDragElement;
    /// <summary>
    /// Captured once in Awake, so Open's scaling always starts from the authored size and repeated
    /// opens don't compound the scale.
    /// </summary>
    protected Vector2 defaultSize;
    /// <summary>
    /// These are started and stopped on GameControllerSecond.Instance, so StopCoroutine must go
    /// through that same instance to work.
    /// </summary>
    protected Coroutine openCor, closeCor;
    protected Transform parent;


    private void Awake() {
        parent = transform.parent;
        defaultSize = rectTransform.sizeDelta;
    }
    /// <summary>
    /// Passed as the window.Close callback, so it runs when a close finishes. It also unhooks the
    /// forced-cancel listener that Open added.
    /// </summary>
    public void BackToParent() {
        if (GameControllerSecond.MasterChangePanel != null) {
            GameControllerSecond.MasterChangePanel.OnCancelEvents.RemoveListener(OnCancelForce);
        }
        transform.parent = parent;
    }

    public virtual void Open() {
        if (GameControllerSecond.MasterChangePanel != null) {
            GameControllerSecond.MasterChangePanel.OnCancelEvents.AddListener(OnCancelForce);
        }
        // A pending delayed close is dropped so it cannot close the window right after this open.
        if (closeCor != null) {
            GameControllerSecond.Instance.StopCoroutine(closeCor);
            closeCor = null;
        }
        // Skipped when an open is already pending or the window is open, so repeated calls don't
        // restart the 0.1 s delay.
        if (openCor == null) {
            if (!window.IsOpen) {
                openCor = GameControllerSecond.Instance.StartCoroutine(OpenEnumerator());
            }
        }
        if (GameControllerSecond.MasterChangePanel != null) {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, inspectedDragElement.Parent.SelectableQueueLevel);
        }

       
       

        transform.parent = inspectedDragElement.Parent.KeepOnScreenInspectorsRect.transform;
        transform.SetAsLastSibling();
        transform.localScale = new Vector3(1, 1, 1);
        
        // Example: a default size of (200, 100) with InspectorScale 1.5 gives (300, 150).
        rectTransform.sizeDelta = defaultSize * inspectedDragElement.Parent.InspectorScale;
        
        transform.localRotation = Quaternion.identity;
        transform.position = inspectedDragElement.transform.position;
        // After moving onto the element, the local position is shifted by half the size right and
        // down so the window's top-left sits at the element. KeepFullyOnScreen then clamps it
        // inside the inspectors rect. With (300, 150) the shift is (+150, -75).
        transform.localPosition = rectTransform.KeepFullyOnScreen(inspectedDragElement.Parent.KeepOnScreenInspectorsRect, transform.localPosition + new Vector3(rectTransform.sizeDelta.x/2f, -rectTransform.sizeDelta.y/2f,0));
    }
    /// <summary>
    /// Stops both pending coroutines first so neither can reopen or close again after this direct
    /// close.
    /// </summary>
    public virtual void Close(bool instant = false) {
        if (openCor != null) {
            GameControllerSecond.Instance.StopCoroutine(openCor);
            openCor = null;
        }
        if (closeCor != null) {
            GameControllerSecond.Instance.StopCoroutine(closeCor);
            closeCor = null;
        }
        window.Close(BackToParent, instant);
    }
    /// <summary>
    /// Unlike Close, this leaves the cancel queue and closes only after a 0.1 s real-time delay. A
    /// close already pending is not restarted.
    /// </summary>
    public virtual void CloseByLostSelection() {
        if (openCor != null) {
            GameControllerSecond.Instance.StopCoroutine(openCor);
            openCor = null;
        }
        if (GameControllerSecond.MasterChangePanel != null) {
            GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
        }
        if (closeCor == null) {
            closeCor = GameControllerSecond.Instance.StartCoroutine(CloseEnumerator());
        }
    }
    public virtual void SetInfo(TDragElement dragElement) {
        inspectedDragElement = dragElement;
    }
    /// <summary>
    /// Always reports the cancel as handled and asks for this element's removal.
    /// </summary>
    public virtual bool OnCancel(out bool removeElement) {
        removeElement = true;
        Close();
        return true;
    }
    /// <summary>
    /// Closes without animation and then disables the window.
    /// </summary>
    public virtual void OnCancelForce() {
        Close(true);
        window.Disable();
    }
    protected IEnumerator OpenEnumerator() {
        // Real-time waits keep the delay working when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.1f);
        window.Open();
        openCor = null;
    }
    protected IEnumerator CloseEnumerator() {
        yield return new WaitForSecondsRealtime(0.1f);
        window.Close(BackToParent);
        closeCor = null;
    }

    public virtual GameObject GetFirstSelected() {
        return null;
    }
    public virtual bool OnScrollVertical(float value) {
        return false;
    }
    public bool OnScrollHorizontal(float value) {
        return false;
    }
}

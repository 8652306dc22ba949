/*
 * Turns pointer drags into rotation of the globe transform of the assigned
 * MainMenuMarsGlobeScript. The MarsGlobe setter must be called before the first drag, because
 * RotateGlobe reads it without a check.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
public class MarsGlobeViewController : MonoBehaviour, IDragHandler
{

    MainMenuMarsGlobeScript marsGlobe;
    public MainMenuMarsGlobeScript MarsGlobe { set => marsGlobe = value; }

    [SerializeField] float rotationSpeedModifier = 5;
    public float duration;

    public void OnDrag(PointerEventData eventData)
    {
        RotateGlobe(eventData);
    }


    public void RotateGlobe(PointerEventData eventData)
    {
        // Horizontal drag turns the globe around local Y and vertical drag turns it around local
        // X. Both are negated and scaled by frame time and rotationSpeedModifier, and the result
        // is added as a blendable tween so quick drags stack.
        float deltaDraggedSpeedX = -eventData.delta.x * Time.deltaTime * rotationSpeedModifier;
        float deltaDraggedSpeedY = -eventData.delta.y * Time.deltaTime * rotationSpeedModifier;

        marsGlobe.GlobeToRotate.DOBlendableLocalRotateBy(new Vector3(deltaDraggedSpeedY, deltaDraggedSpeedX, 0), duration, RotateMode.LocalAxisAdd);
    }

}

/*
 * Zooms and pans a UI image from buttons and a slider. Each zoom method first divides the image's
 * scale by the old currentZoom, which undoes the previous zoom, then clamps or reads the new zoom
 * and multiplies the scale by it. Zoom therefore never compounds: the stored factor is always
 * relative to the scale the image had before its first zoom. Zoom buttons push the clamped value
 * back into the slider, and the slider pushes its value into currentZoom through zoomSlider. The
 * move methods shift the image's local position by fixed steps and do not interact with zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageZoom : MonoBehaviour
{
    /// <summary>
    /// Factor currently applied on top of the image's base scale; it is the divisor in every zoom
    /// method, so it must stay non-zero, which minZoom guarantees while it is above zero.
    /// </summary>
    public float currentZoom = 1.0f;
    public float zoomStep = 0.1f;
    public float minZoom = 0.1f;
    public float maxZoom = 2.0f;
    /// <summary>
    /// Local-position distance moved per moveLeft/moveRight call; yTransition is the same for
    /// moveUp/moveDown.
    /// </summary>
    public float xTransition = 10.0f;
    public float yTransition = 10.0f;
    public Slider slider;
    public Image image;

    private void Start()
    {
        // Giving the slider the same bounds as the buttons keeps slider.value, and therefore
        // currentZoom in zoomSlider, within [minZoom, maxZoom].
        slider.maxValue = maxZoom;
        slider.minValue = minZoom;
    }

    /// <summary>
    /// Example with base scale 1 and zoomStep 0.1: from 1.0 the scale becomes 1/1.0*1.1 = 1.1; the
    /// next call gives 1.1/1.1*1.2 = 1.2.
    /// </summary>
    public void zoomIn() {
        image.rectTransform.localScale
            = new Vector3(image.rectTransform.localScale.x / currentZoom,
                image.rectTransform.localScale.y / currentZoom,
                    image.rectTransform.localScale.z);
        currentZoom += zoomStep;

        // At the cap, a further call re-applies the same factor, so the scale stays unchanged.
        if (currentZoom > maxZoom)
        {
            currentZoom = maxZoom;
        }

        image.rectTransform.localScale
            = new Vector3(image.rectTransform.localScale.x * currentZoom,
                image.rectTransform.localScale.y * currentZoom,
                    image.rectTransform.localScale.z);

        // The slider is optional for button zooming, so it is only updated when assigned.
        if (slider) {
            slider.value = currentZoom;
        }
    }

    public void zoomOut()
    {

        image.rectTransform.localScale
            = new Vector3(image.rectTransform.localScale.x / currentZoom,
                image.rectTransform.localScale.y / currentZoom,
                    image.rectTransform.localScale.z);
        currentZoom -= zoomStep;

        // Clamping keeps the factor away from zero; the next call divides by it.
        if (currentZoom < minZoom)
        {
            currentZoom = minZoom;
        }

        image.rectTransform.localScale
            = new Vector3(image.rectTransform.localScale.x * currentZoom,
                image.rectTransform.localScale.y * currentZoom,
                    image.rectTransform.localScale.z);

        if (slider) {
            slider.value = currentZoom;
        }
    }

    /// <summary>
    /// Called when the slider moves; it has no effect without a slider, since the new factor comes
    /// from slider.value.
    /// </summary>
    public void zoomSlider()
    {
        if (slider == null)
        {
            return;
        }

        image.rectTransform.localScale
            = new Vector3(image.rectTransform.localScale.x / currentZoom,
                image.rectTransform.localScale.y / currentZoom,
                    image.rectTransform.localScale.z);
        currentZoom = slider.value;
        image.rectTransform.localScale
            = new Vector3(image.rectTransform.localScale.x * currentZoom,
                image.rectTransform.localScale.y * currentZoom,
                    image.rectTransform.localScale.z);
    }

    public void moveRight()
    {
        // Only x changes; y and z are carried over unchanged. The other move methods follow the
        // same pattern on their own axis.
        image.rectTransform.localPosition = new Vector3(image.rectTransform.localPosition.x + xTransition, image.rectTransform.localPosition.y, image.rectTransform.localPosition.z);
    }

    public void moveLeft()
    {
        image.rectTransform.localPosition = new Vector3(image.rectTransform.localPosition.x - xTransition, image.rectTransform.localPosition.y, image.rectTransform.localPosition.z);

    }

    public void moveUp()
    {
        image.rectTransform.localPosition = new Vector3(image.rectTransform.localPosition.x, image.rectTransform.localPosition.y + yTransition, image.rectTransform.localPosition.z);

    }

    public void moveDown()
    {
        image.rectTransform.localPosition = new Vector3(image.rectTransform.localPosition.x, image.rectTransform.localPosition.y - yTransition, image.rectTransform.localPosition.z);

    }
}

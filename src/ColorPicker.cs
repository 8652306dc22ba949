/*
 * Lets a click on a color-swatch image pick a color. OnPointerClick turns the mouse position into
 * 0..1 UV coordinates across the image's rectangle. It then samples the sprite's texture at that
 * point with alpha forced to 1, stores the result in selectedColor, and raises OnColorPicked with
 * it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour, IPointerClickHandler
{
    public ColorEvent OnColorPicked = new ColorEvent();

    public Color selectedColor;

    public void OnPointerClick(PointerEventData eventData)
    {
        selectedColor = GetColor(GetPointerUVPosition());

        OnColorPicked.Invoke(selectedColor);

        print(selectedColor);
    }

    private Color GetColor(Vector2 pos)
    {
        // GetPixelBilinear samples the whole texture by UV, so the sprite must fill its texture
        // and the texture must be readable.
        Color color = GetComponent<Image>().sprite.texture.GetPixelBilinear(pos.x, pos.y);
        color.a = 1;
        return color;
    }

    private Vector2 GetPointerUVPosition()
    {
        Vector3[] corners = new Vector3[4];
        
        // Corners come out in the order bottom-left, bottom-right, top-right, top-left. That is
        // why index 0 and index 2 span the full width and height.
        gameObject.GetComponent<RectTransform>().GetWorldCorners(corners);

        float xLength = corners[2].x - corners[0].x;
        float yLength = corners[2].y - corners[0].y;

        // Mouse position is in screen pixels, which matches these corners on a Screen Space -
        // Overlay canvas. For example, with corners at x 100 and 300 and the mouse at 250, u = 150
        // / 200 = 0.75.
        float u = (Input.mousePosition.x - corners[0].x) / xLength;
        float v = (Input.mousePosition.y - corners[0].y) / yLength;

        return new Vector2(u, v);
    }

    /// <summary>
    /// Serializable so the Color event appears in the inspector and listeners can be assigned
    /// there.
    /// </summary>
    [System.Serializable]
    public class ColorEvent : UnityEvent<Color> { }
}

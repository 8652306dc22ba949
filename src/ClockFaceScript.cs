/*
 * Turns a click on a round dial into a 0–24 slider value. The click is taken in the dial's local
 * space and its angle around the centre is mapped with 0/24 at the top, 6 right, 12 bottom and 18
 * left. The result is shifted by the panel's SliderAdjustValue, then the panel is told to read the
 * hour back. Clicks are ignored while the TimerPanel component is disabled.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClockFaceScript : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    Slider timerSlider;
    [SerializeField]
    BoxCollider collider;
    [SerializeField]
    TimerPanel timerPanel;

    private Vector2 centerVector = new Vector2(0, 0); //vector where middle of the panel is 
    public void OnPointerClick(PointerEventData eventData)
    {
        if (timerPanel.enabled)
        {
            GetPointerUV(out Vector2 uv);

            CheckInputPos(uv);
        }
    }
    /// <summary>
    /// Converts the mouse position into the RectTransform's local space through
    /// GameController.WorldCamera. The out value is that local point, including when the conversion
    /// fails and false is returned.
    /// </summary>
    bool GetPointerUV(out Vector2 localCursor)
    {
        Vector2 uv = new Vector2();

        if (
            !RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), Input.mousePosition, GameController.WorldCamera,
                out Vector2 localPoint)
        )
        {
            localCursor = localPoint;
            return false;
        }

        var x = (int)localPoint.x;
        var y = (int)localPoint.y;

        x = x + (int)(collider.size.x / 2); //Spans form 0 - x
        y = y + (int)(collider.size.y / 2); //Spans from 0 - y

        uv.x = x / collider.size.x;
        uv.y = y / collider.size.y;

        localCursor = localPoint;


        return true;
    }

    void CheckInputPos(Vector2 clickPos)
    {
        float sliderAdjustValue = timerPanel.SliderAdjustValue;
        // Exact axis hits are handled here because GetTimeValue divides by the x offset. For
        // example, a click straight below the centre sets 12 minus the adjust value.
        if (clickPos.x - centerVector.x == 0)//direct up or down
        {
            if (clickPos.y > centerVector.y)
            {
                timerSlider.value = 24 - sliderAdjustValue;
            }
            else if (clickPos.y < centerVector.y)
            {
                timerSlider.value = 12 - sliderAdjustValue;
            }
        }
        else if (clickPos.y - centerVector.y == 0)//direct right or left
        {
            if (clickPos.x > centerVector.x)
            {
                timerSlider.value = 6 - sliderAdjustValue;
            }
            else
            {
                timerSlider.value = 18 - sliderAdjustValue;
            }
        }
        else
        {
            float calcValue = GetTimeValue(clickPos);
            // The adjust value rotates the dial, so small angles wrap past the slider's end. With
            // maxValue 24 and adjust 4, an angle worth 3 gives 24 - 4 + 3 = 23, while an angle
            // worth 10 gives 10 - 4 = 6.
            if(calcValue < sliderAdjustValue)
            { 
                timerSlider.value = timerSlider.maxValue - sliderAdjustValue + calcValue;
            }
            else
            {
                timerSlider.value = calcValue - timerPanel.SliderAdjustValue;
            }
        }
        timerPanel.SetHourFromSlider();
    }

    /// <summary>
    /// The arctangent of the slope gives an angle of 0–90 degrees from the horizontal, and the
    /// signs of the offsets pick the quarter; the angle then interpolates across that quarter's six
    /// units. For example, 45 degrees up-right gives Lerp(0, 6, 0.5) = 3, and 45 degrees up-left
    /// gives Lerp(18, 24, 0.5) = 21.
    /// </summary>
    public float GetTimeValue(Vector2 clickPos)
    {
        float tangens = ((clickPos.y - centerVector.y) / (clickPos.x - centerVector.x));
        float tangensResult = Mathf.Atan(tangens) * Mathf.Rad2Deg; //90 and -90 are lowest and highest values from .Atan
        float setValue;
        if (tangens > 0)//Lerp between 0 and 6 or 12 and 18
        {
            if (clickPos.y - centerVector.y > 0) // 0 - 6
            {
                setValue = Mathf.Lerp(0, 6, 1 - (tangensResult / 90));
            }
            else // 12 - 18
            {
                setValue = Mathf.Lerp(12, 18, 1 - (tangensResult / 90));
            }
        }
        else//Lerp between 18 and 24 or 6 and 12
        {
            tangensResult *= -1;
            if (clickPos.y - centerVector.y > 0) // 18 - (0 / 24)
            {
                setValue = Mathf.Lerp(18, 24, tangensResult / 90);
            }
            else // 6 - 12
            {
                setValue = Mathf.Lerp(6, 12, tangensResult / 90);
            }
        }
        return setValue;
    }
}

/*
 * Animates a diagnostic-station screen built from a fixed child hierarchy under its canvas. It
 * blinks a text, steps a highlight through a list of elements, fills a bar on a connecting panel
 * and switches to rover, crane and crane-camera views. Outside callers set On and call
 * SelectElement, CraneScreen or CraneCamera. When selection finishes it calls ConnectingScreen,
 * which starts the bar. Every panel lookup uses child indices, so the hierarchy order must stay as
 * it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class Movie_DiagnosticStation : MonoBehaviour
{
    public bool DisableInStart;
    public bool On;
    public Color NormalColor;
    public Color SelectedColor;
    private float speedBar;
    private Canvas _canvas;
    private Text _text;
    public Image _imageBar;
    private bool progressBar;
    private float endColor;
    private float time;
    private Color tmpColor;
    private float timeBar;
    private float TimeChangeColor;
    private int indexChange;
    private bool selecting;
    private int count;
    private bool showRoverScreen = true;
    void Awake()
    {
        _canvas = GetComponentInChildren<Canvas>();
        // The bar image is the second child of the connecting panel.
        _imageBar = _canvas.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>();
        _text = _canvas.GetComponentInChildren<Text>();
        _canvas.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        speedBar = 2;
        if (DisableInStart)
        {
            _canvas.enabled = false;
            // tmpColor is captured only here, when DisableInStart is set; otherwise the blinking
            // starts from the default colour.
            tmpColor = _text.color;
            Color clear = _text.color;
            clear.a = 0;
            _imageBar.fillAmount = 0;
        }
    }

    private void FixedUpdate()
    {
        if (On)
        {
            // On only enables the canvas; clearing it later does not hide the canvas again.
            _canvas.enabled = true;
        }

        time += Time.deltaTime;
        // Inside FixedUpdate, Time.deltaTime gives the fixed step. Each time more than 0.9 s has
        // gathered, alpha is set straight to endColor and endColor flips 0, 1, 0, so the text
        // toggles between invisible and visible.
        if (time > 0.9f)
        {
            time = 0;
            tmpColor.a = Mathf.Lerp(0, endColor, 1f);
            _text.color = tmpColor;
            if (Mathf.Approximately(_text.color.a, 1))
            {
                endColor = 0;
            }
            if (Mathf.Approximately(_text.color.a, 0))
            {
                endColor = 1f;
            }
        }

        if (progressBar)
        {
            if (_imageBar.fillAmount < 1f)
            {
                // The bar fills at speedBar per second, so with 2 it is full in about half a
                // second.
                _imageBar.fillAmount += Time.deltaTime * speedBar;
            }
            timeBar += Time.deltaTime;
        }

        if (selecting)
        {
            TimeChangeColor += Time.deltaTime;
            // Every 0.6 s, all list items return to NormalColor and item indexChange is
            // highlighted. With three items, items 0, 1 and 2 light at 0.6, 1.2 and 1.8 s, and at
            // 2.4 s selecting ends and the connecting screen appears. indexChange is never reset,
            // so a second SelectElement reaches the connecting screen on its first step.
            if(TimeChangeColor > 0.6f)
            {
                for (int i = 0; i < count; i++)
                {
                    _canvas.transform.GetChild(0).GetChild(1).GetChild(6).GetChild(i).gameObject.GetComponent<Image>().color = NormalColor;
                }
                if (indexChange < count)
                {
                    _canvas.transform.GetChild(0).GetChild(1).GetChild(6).GetChild(indexChange).gameObject.GetComponent<Image>().color = SelectedColor;
                }
                else
                {
                    selecting = false;
                    ConnectingScreen();
                }
                indexChange++;
                TimeChangeColor = 0;
            }
        }
    }

    public void ConnectingScreen()
    {
        Debug.Log("Connecting");
        _canvas.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        _canvas.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        progressBar = true;
    }

    void RoverScreen()
    {
        // Switches only while the connecting panel is showing and CraneScreen has not been called.
        if(_canvas.transform.GetChild(0).GetChild(0).gameObject.activeSelf && showRoverScreen)
        {
            _canvas.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            _canvas.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        }
    }

    public void CraneScreen()
    {
        Debug.Log("CraneSreen");
        showRoverScreen = false;
        _canvas.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        _canvas.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        _canvas.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
    }

    public void CraneCamera()
    {
        Debug.Log("CraneCam");
        _canvas.gameObject.SetActive(false);
        // The crane camera view is the tenth child of the canvas's parent.
        _canvas.transform.parent.GetChild(9).gameObject.SetActive(true);
    }

    public void SelectElement()
    {
        Debug.Log("Selecting");
        selecting = true;
        // count is read when selecting starts; children added later are not stepped through.
        count = _canvas.transform.GetChild(0).GetChild(1).GetChild(6).childCount;
    }
}

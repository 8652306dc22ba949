/*
 * Runs an intro sequence. When the init application tag is 1, it fades in a warning text and logo,
 * holds them, and fades them out, then either shows a device performance panel or fades the cover
 * image; otherwise it only fades the cover image. The final fade lets clicks through the canvas
 * and starts the press-any-key panel. Update lets a key press skip ahead: it stops all coroutines
 * and jumps to hiding the warning, or, once the panel has shown for a second, deactivates this
 * object. canSkip makes each skip fire only once.
 */
using System.Collections;
using System.Collections.Generic;
using eageramoeba.DeviceRating;
using UltimateSurvival;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Evlemex.OccupyMars.Save;
using PlayFabManager;

public class WarningTextScrypt : MonoBehaviour
{
    /// <summary>
    /// Shared fade alpha: ShowWarning raises it and HideWarning lowers it from its current value,
    /// so a skip during the fade-in fades the logo out from where it stopped.
    /// </summary>
    private float a;
    [SerializeField] private Image fadingImage;
    [SerializeField] private List<Sprite> smiles;
    [SerializeField] private List<Image> smileObject;
    [SerializeField] private TextMeshProUGUI warningText;
    [SerializeField] private TextMeshProUGUI pcParameters;
    [SerializeField] private Image panel;
    [SerializeField] private Image logo;
    /// <summary>
    /// HideWarning clears this, and only ShowPcParameters sets it again, so without the performance
    /// window no later key press skips anything.
    /// </summary>
    private bool canSkip = true;
    private Coroutine vis;
    private Coroutine pcPar;
    private bool warningIsShown = false;
    private bool parametersWasShown = false;
    [SerializeField] private DeviceRating deviceRating;
    [HideInInspector] public bool warningIsEnded = false;
    private float alphaValue;
    private float panelAlphaValue;

    [SerializeField] private bool showPerformanceWindow;
    [SerializeField] private Transform playerProfile;

    [SerializeField] private MainMenuManager menuManager;
    [SerializeField] private PressAnyKeyPanel pressAnyKeyPanel;
    [SerializeField] private CanvasGroup canvas;
    void Start()
    {
        if (DataManager.Instance.PlayerPrefsManager.GetInitApplicationTag() == 1)
        {
            fadingImage.color = new Color(255, 255, 255, 1);
            logo.color = new Color(255, 255, 255, 0);
            warningText.gameObject.SetActive(true);
            logo.gameObject.SetActive(true);
            vis = StartCoroutine(ShowWarning());
        }
        else
        {
           vis = StartCoroutine(FadeOut());
        }
        

    }
    IEnumerator ShowWarning()
    {
        a = 0;
        while (a < 1)
        {
            // At 0.4 per second, each fade takes about 2.5 seconds; the warning then holds for 8
            // seconds.
            a += Time.deltaTime * 0.4f;
            warningText.color = new Color(255, 255, 255, a);
            logo.color = new Color(255, 255, 255, a);
            yield return 0;
        }
        yield return new WaitForSeconds(8f);
        StartCoroutine(HideWarning());
    }
    IEnumerator HideWarning()
    {
        canSkip = false;
        while (a > 0)
        {
            a -= Time.deltaTime * 0.4f;
            warningText.color = new Color(255, 255, 255, a);
            logo.color = new Color(255, 255, 255, a);

            yield return 0;
        }
        warningIsShown = true;
        if (showPerformanceWindow)
        {
            pcPar = StartCoroutine(ShowPcParameters());
            fadingImage.gameObject.SetActive(false);
            logo.gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(FadeOut());
        }
        
    }
    IEnumerator FadeOut()
    {
        // Starts from the image's current alpha, so at 0 the loop is skipped and the press-any-key
        // panel starts at once.
        var alpha = fadingImage.color.a;
        while (alpha > 0)
        {
            alpha -= Time.deltaTime * 0.4f;
            fadingImage.color = new Color(255, 255, 255, alpha);
            yield return 0;
        }

        canvas.blocksRaycasts = false;
        pressAnyKeyPanel.OnPanelStart();
    }
    private void Update()
    {
        if (Input.anyKeyDown)
        {
            if (canSkip)
            {
                canSkip = false;
                StopAllCoroutines();
                // Before the warning has finished hiding, a skip clears the text at once and
                // restarts HideWarning, which then fades only the logo.
                if (!warningIsShown)
                {
                    warningText.color = new Color(255, 255, 255, 0);
                    StartCoroutine(HideWarning());
                }
                
                // This becomes true one second after the panel appears, when canSkip is also
                // restored, so the next key press closes the whole object.
                if (parametersWasShown)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
    IEnumerator ShowPcParameters()
    {
        // Waits each frame until the player profile object is inactive before filling in and
        // showing the panel.
        while (playerProfile.gameObject.activeSelf)
        {
            yield return null;
        }
        SetParamsToString();
        panel.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        parametersWasShown = true;
        canSkip = true;
    }

    private void SetParamsToString()
    {
        deviceRating.getValues();

        // Each score picks a sprite and color. For CPU, scores from 18 up to below 25 are green,
        // above 10 and below 18 are yellow, and anything else is red, including 25 or more; for
        // example, 20 is green, 12 is yellow, 30 is red.
        if (DeviceRating.ProcessorScore < 25 && DeviceRating.ProcessorScore >= 18)
        {
            smileObject[0].sprite = smiles[0];
            smileObject[0].color = Color.green;
            smileObject[0].gameObject.SetActive(true);
        }
        else if (DeviceRating.ProcessorScore < 18 && DeviceRating.ProcessorScore > 10)
        {

            smileObject[0].sprite = smiles[1];
            smileObject[0].color = Color.yellow;
            smileObject[0].gameObject.SetActive(true);
        }
        else
        {

            smileObject[0].sprite = smiles[2];
            smileObject[0].color = Color.red;
            smileObject[0].gameObject.SetActive(true);
        }

        // Memory follows the same pattern, with green for 27 up to below 35 and yellow for above
        // 15 and below 27.
        if (DeviceRating.MemoryScore < 35 && DeviceRating.MemoryScore >= 27)
        {
            smileObject[1].sprite = smiles[0];
            smileObject[1].color = Color.green;
            smileObject[1].gameObject.SetActive(true);
        }
        else if (DeviceRating.MemoryScore < 27 && DeviceRating.MemoryScore > 15)
        {

            smileObject[1].sprite = smiles[1];
            smileObject[1].color = Color.yellow;
            smileObject[1].gameObject.SetActive(true);
        }
        else
        {

            smileObject[1].sprite = smiles[2];
            smileObject[1].color = Color.red;
            smileObject[1].gameObject.SetActive(true);
        }

        // GFX is green for 30 up to below 40 and yellow for 17 up to below 30, so 17 itself is
        // yellow here.
        if (DeviceRating.GFXScore < 40 && DeviceRating.GFXScore >= 30)
        {
            smileObject[2].sprite = smiles[0];
            smileObject[2].color = Color.green;
            smileObject[2].gameObject.SetActive(true);
        }
        else if (DeviceRating.GFXScore < 30 && DeviceRating.GFXScore >= 17)
        {

            smileObject[2].sprite = smiles[1];
            smileObject[2].color = Color.yellow;
            smileObject[2].gameObject.SetActive(true);
        }
        else
        {

            smileObject[2].sprite = smiles[2];
            smileObject[2].color = Color.red;
            smileObject[2].gameObject.SetActive(true);
        }



        // The text holds only the three labels; the scores appear only through the icon sprites
        // and colors.
        string tmp =
        "\nCPU" +
        "\n\nGPU" +
        "\n\nRAM";
        pcParameters.text = tmp;
    }
}

/*
 * Drives the CO2 scrubber panel. It builds an IBottleCreator for the scrubber in Start and passes
 * it the two coroutines that show bottle progress or a refusal message. It shows the scrubber's
 * oxygen, power and temperature readings, and switches between the normal controls and the repair
 * notice. A scrubber explosion cancels the panel through OnCancelEvents while the panel is
 * enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.ChangePanel;
using System;
using Evlemex.Scripts.Buildings;

public class ScrubberScreen : ChangePanel
{

    

    [SerializeField] private TextMeshProUGUI oxygenValueTextObject;
    [SerializeField] private TextMeshProUGUI powerValueTextObject;
    [SerializeField] private TextMeshProUGUI temperatureValueTextObject;
    [SerializeField] private TextMeshProUGUI temperatureTextObject;
    [SerializeField] private CO2Scrubber scrubber;
    public ButtonScrubber startButton;
    public Image progress;
    public TextMeshProUGUI progressText;
    public Button fillButton;
    [SerializeField] private GameObject repairText;

    public IBottleCreator BottleCreator { get; private set; }
    float percentageValueToFill;

    /// <summary>
    /// BottleCreator exists only after Start, so the bottle buttons must not be used before the
    /// panel has started.
    /// </summary>
    void Start()
    {
        BottleCreator = new BottleCreator(scrubber, percentageValueToFill);
        UpdateText();
    }

    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so an explosion only cancels a panel
    /// that is active.
    /// </summary>
    void OnEnable()
    {
        scrubber.OnExploded += OnScrubberExploded;
    }

    private void OnDisable()
    {
        scrubber.OnExploded -= OnScrubberExploded;
    }

    System.Collections.IEnumerator progressEnumerator()
    {
        progressText.text = Language.Get(KeyTranslation.CO2ScrubberFilling).ToUpper();
        progress.gameObject.SetActive(true);
        // There are 100 steps of at least 0.01 s each, so the fill runs from 0 to 0.99 over about
        // a second or longer at low frame rates. The bottle is activated only after the loop.
        for (int i = 0; i < 100; i++)
        {
            progress.fillAmount = i / 100f;
            yield return new WaitForSeconds(0.01f);
        }

        progress.gameObject.SetActive(false);

        scrubber.activateCreatedBottle();
    }

    /// <summary>
    /// Shows the translated message for the given key for one second over an empty bar.
    /// </summary>
    System.Collections.IEnumerator notOxygenEnumerator(KeyTranslation key)
    {

        progressText.text = Language.Get(key).ToUpper();
        progress.gameObject.SetActive(true);
        progress.fillAmount = 0;
        yield return new WaitForSeconds(1f);
        progress.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing unless the scrubber is activated. The bottle name is handed to the creator
    /// along with both coroutines.
    /// </summary>
    public void CreateOxygenBottle()
    {
        if (scrubber.scrubberIsActivated)
        {
            BottleCreator.CreateBottle("Oxygen Bottle", notOxygenEnumerator, progressEnumerator);
        }
    }

    public void CreateCO2Bottle()
    {
        if (scrubber.scrubberIsActivated)
        {
            BottleCreator.CreateBottle("Carbon dioxide Bottle", notOxygenEnumerator, progressEnumerator);
        }
    }

    /// <summary>
    /// Hides all controls and clears firstSelected, so no button is pre-selected while the repair
    /// notice shows.
    /// </summary>
    public void showRepairText()
    {
        repairText.SetActive(true);
        startButton.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
        fillButton.gameObject.SetActive(false);
        firstSelected = null;
    }

    private void OnScrubberExploded()
    {
        OnCancelEvents?.Invoke();
    }

    /// <summary>
    /// Restores the controls but not the progress bar, and selects the start button again.
    /// </summary>
    public void hideRepairText()
    {
        repairText.SetActive(false);
        startButton.gameObject.SetActive(true);
        fillButton.gameObject.SetActive(true);
        firstSelected = startButton.gameObject;
    }

    /// <summary>
    /// Above 100 degrees, the readings turn red and the power figure comes from
    /// PowerUsageController.ElectricityUsedPerHourDay instead of PowerNeeded.
    /// </summary>
    public void UpdateText()
    {
        if (scrubber.temperatureCounter <= 100f)
        {
            oxygenValueTextObject.text = scrubber.oxygenProduction.ToString("F2");
            powerValueTextObject.text = scrubber.PowerNeeded .ToString("F2");
            temperatureValueTextObject.text = scrubber.temperatureCounter.ToString("F2");
            temperatureTextObject.color = Color.white;
            temperatureValueTextObject.color = Color.white;
        }
        else
        {
            oxygenValueTextObject.text = scrubber.oxygenProduction.ToString("F2");
            powerValueTextObject.text = scrubber.PowerUsageController.ElectricityUsedPerHourDay.ToString("F2");
            temperatureValueTextObject.text = scrubber.temperatureCounter.ToString("F2");
            temperatureTextObject.color = Color.red;
            temperatureValueTextObject.color = Color.red;
        }
    }

}

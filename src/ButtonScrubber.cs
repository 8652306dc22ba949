/*
 * Drives a CO2 scrubber from one UI button. A press starts or stops the scrubber, and the label
 * then offers the opposite action. While the scrubber runs, an attached audio source plays the
 * SoundManager building clip at index 12.
 */
using TMPro;
using UltimateSurvival;
using UnityEngine;

public class ButtonScrubber : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI buttonTextObj;
    [SerializeField] private CO2Scrubber scrubber;
    [SerializeField] private AudioSource _as;
    
    public void ScrubberControl()
    {
        if (!scrubber.scrubberIsActivated)
        {
            // StartScrubber can refuse, so the label and sound change only when it reports
            // success; after a failed start the button still shows Start.
            if (scrubber.StartScrubber())
            {
                WhenScrubberStarts();
            }
        }
        else
        {
            scrubber.StopScrubber();
            WhenScrubberStops();
        }
    }

    private void WhenScrubberStarts()
    {
        setTextStop();
        if(_as != null && _as.isPlaying == false)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips[12]);
        }
    }
    private void WhenScrubberStops()
    {
        setTextSart();
        if (_as != null && _as.isPlaying == true)
        {
            _as.Stop();
        }
    }
    /// <summary>
    /// Brings the label and sound in line with the scrubber's current state without starting or
    /// stopping it.
    /// </summary>
    public void UpdateButton()
    {
        if (scrubber.scrubberIsActivated)
        {
            WhenScrubberStarts();
        }
        else
        {
            WhenScrubberStops();
        }
    }
    /// <summary>
    /// Corrects only the sound and leaves the label alone: it plays when the scrubber runs and the
    /// source is silent, and stops when the scrubber is idle and the source is playing.
    /// </summary>
    public void checkIfAudioShouldBePlaying()
    {
        if (scrubber.scrubberIsActivated && _as.isPlaying == false)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips[12]);
        }
        else if(!scrubber.scrubberIsActivated && _as.isPlaying == true)
        {
            _as.Stop();
        }
    }
    public void setTextSart()
    {
        buttonTextObj.text = Language.Get(KeyTranslation.Start);
    }
    public void setTextStop()
    {
        buttonTextObj.text = Language.Get(KeyTranslation.Stop);
    }
}

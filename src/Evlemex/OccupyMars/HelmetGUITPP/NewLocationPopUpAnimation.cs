using DG.Tweening;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    /// <summary>
    /// Types the location name into the panel, holds it, erases it with spaces, then fades the
    /// panel out. This runs each time the object is enabled, so InputText must be set before
    /// enabling.
    /// </summary>
    public class NewLocationPopUpAnimation : MonoBehaviour
    {
    	[SerializeField]
    	private TextMeshProUGUI messageText = null;
        [SerializeField]
    	private CanvasGroup newLocationPanel = null; // CanvasGroup

        [SerializeField]
        private float tweenSpeed;
        [SerializeField]
        private float tweenDelay;

        private string inputText; // string
        private string outputText = ""; // string
        private Sequence newlocationSeq = null;

        /*
            PUBLIC
        */
        public string InputText { get { return inputText; } set { inputText = value; } }
        
        /*
            UNITY METHODS
        */
		// Fills outputText with spaces, the same length as the inputText
		public void GetEmptyOutputText()
		{
			// I make a StringBuilder with the inputText something
			System.Text.StringBuilder sb = new System.Text.StringBuilder(inputText); 

			// Now we make the inputText empty
			for (int i = 0; i < sb.Length; i++)
			{
				// Spaces keep the original length, so the erase tween steps through the same
				// characters. For example, "Crater" becomes six spaces. A null inputText gives an
				// empty string.
				sb[i] = ' ';
			}

			// now we store the empty StringBuilder as a string
			outputText = sb.ToString();
		}

        private void OnEnable() {
            StartNewLocationPanelTween();
        }
        
        [ContextMenu("TestAnim")]
        public void StartNewLocationPanelTween()
        {
            // The alert sound is queued at the start of every run, before the sequence is built.
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[130],0.0f);

            // make the outputText empty
            GetEmptyOutputText();

            // here we CLEAR the sequence if it is not NULL
            if (newlocationSeq != null)
            {
                // Kill(false) drops a running sequence without jumping to its end, so a restart
                // does not flash the old text.
                newlocationSeq.Kill(false);
            }
            // Now we create the BRAIN!!!
            newlocationSeq = DOTween.Sequence();
            
            // SetUpdate(true) makes the sequence ignore Time.timeScale, so it still plays while
            // the game is paused. Total length is 13 × tweenDelay plus 4 × tweenSpeed. With a
            // delay of 0.5 and a speed of 1, that is 6.5 + 4 = 10.5 s.
            newlocationSeq.AppendInterval(tweenDelay) // we wait a little
                    // we hide the panel first
                    .Append(
                        newLocationPanel.DOFade(0f,0f)
                    )
					.SetUpdate(true)
                    .AppendInterval(tweenDelay*2f)
                    // we start showing the panel
                    .Append(
						newLocationPanel.DOFade(1f,tweenSpeed)
					)
					.SetUpdate(true)
                    // we start to write the text
                    .Append(
						
						messageText.DOText(inputText,tweenSpeed,true,ScrambleMode.None)
						
					)
					.SetUpdate(true)
                    // we wait a little bit after the text writing
                    .AppendInterval(tweenDelay*8f)
                    // now start deleting the text
                    .Append(
						messageText.DOText(outputText,tweenSpeed)
						
					)
					.SetUpdate(true)
                    .AppendInterval(tweenDelay*2f)
                    // and now we hide the panel
                    .Append(newLocationPanel.DOFade(0f,tweenSpeed))
					.SetUpdate(true);
        }
        private void OnDisable() {
            if(newlocationSeq != null) {
                // Kill(true) completes the sequence first, so the panel is left faded out with the
                // blank text.
                newlocationSeq.Kill(true);
            }
        }
    }
}

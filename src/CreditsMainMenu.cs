/*
 * Scrolls the translated credits text across the screen in chunks and switches the menu audio for
 * the credits. OnStart splits the text into lines, resets the pooled text objects and starts a
 * coroutine. Every spawnTimeInterval real-time seconds, that coroutine hands the next
 * linesPerCrawlingObject lines to a pooled CrawlingObject, which tweens them from startingPos to
 * endingPos. Pool entries are created on demand and reused in rotation once
 * maxCountOfCrawlingObject is reached. OnEnd stops spawning, waits a second, resets the pool and
 * restores the menu audio.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UltimateSurvival;
using UnityEngine;

public class CreditsMainMenu : MonoBehaviour
{
    /// <summary>
    /// Wraps one text object and its looping move sequence; all instances share the passed-in
    /// StringBuilder, which is why it is cleared on each call.
    /// </summary>
    [System.Serializable]
    public class CrawlingObject
    {
        protected TextMeshProUGUI crawlingText;

        private Sequence crawlingTextSequence;

        public CrawlingObject(TextMeshProUGUI crawlingText)
        {
            this.crawlingText = crawlingText;
        }

        public void Reset(Vector3 startingPos)
        {
            crawlingText.gameObject.transform.position = startingPos;

            // Kill(false) stops the sequence without completing it, so the position set just above
            // stays in place.
            if(crawlingTextSequence != null)
            {
                crawlingTextSequence.Kill(false);
            }

            crawlingTextSequence = null;
        }

        public void CrawlingText(Vector3 endingPos, float duration, string[] languageText, int actualLineIndex, int linesPerCrawlingObject, StringBuilder stringBuilder)
        {
            stringBuilder.Clear();

            for (int i = actualLineIndex; i < actualLineIndex + linesPerCrawlingObject; i++)
            {
                if (i >= languageText.Length)
                {
                    break;
                }

                stringBuilder.Append(languageText[i]);
                stringBuilder.Append("\n");
            }

            crawlingText.text = stringBuilder.ToString();

            if (crawlingTextSequence == null)
            {
                crawlingTextSequence = DOTween.Sequence();
            }


            // SetUpdate(true) runs on unscaled time, so the text moves even with Time.timeScale at
            // 0; SetLoops(-1) repeats the move and 0.5 s pause until Reset kills it.
            crawlingTextSequence.SetUpdate(true).SetLoops(-1).Append(crawlingText.gameObject.transform.DOMove(endingPos, duration)).AppendInterval(0.5f);
        }
    }

    [SerializeField]
    protected TextMeshProUGUI crawlingTextTemplate;

    [SerializeField]
    protected int maxCountOfCrawlingObject;

    [SerializeField]
    private Vector3 startingPos;
    [SerializeField]
    private Vector3 endingPos;
    [SerializeField]
    private float duration;
    [SerializeField]
    private float spawnTimeInterval;
    [SerializeField]
    private int linesPerCrawlingObject;
    [SerializeField]
    private Sequence crawlingTextSequence;
    [SerializeField]
    private MusicPlayer creditsMusicPlayer;
    [SerializeField]
    private KeyTranslation transaltion;

    protected Coroutine spawningCor = null;
    protected List<CrawlingObject> crawlingTextPool = new List<CrawlingObject>();

    protected StringBuilder stringBuilder = new StringBuilder();

    public void OnStart()
    {
        string[] myLanguageText = Language.Get(transaltion).Split("\n");
        foreach (CrawlingObject crawlingObject in crawlingTextPool)
        {
            crawlingObject.Reset(startingPos);
        }

        // Stopping a running spawn coroutine first keeps two coroutines from feeding the same
        // pool.
        if (spawningCor != null)
        {
            StopCoroutine(spawningCor);
        }

        spawningCor = StartCoroutine(CrawlingText(myLanguageText));

        SoundManager.Instance.StopMenuWind();
        SoundManager.Instance.PlayAudioInCredits();
    }

    public void OnEnd()
    {
        StartCoroutine(OnEndCoroutine());
    }


    IEnumerator OnEndCoroutine()
    {
        if (spawningCor != null)
        {
            StopCoroutine(spawningCor);
        }

        yield return new WaitForSecondsRealtime(1f);

        foreach (CrawlingObject crawlingObject in crawlingTextPool)
        {
            crawlingObject.Reset(startingPos);
        }

        if (creditsMusicPlayer)
        {
            creditsMusicPlayer.MusicFinished();
        }

        SoundManager.Instance.StartMenuWind();
        SoundManager.Instance.PlayAudioInContextMenu();
    }

    IEnumerator CrawlingText(string[] languageText)
    {
        int actualLineIndex = 0;
        int actualCrawlingObjectIndex = 0;
        while (actualLineIndex < languageText.Length)
        {
            // Wraps back to the first object once the maximum is reached; with a maximum of 3 the
            // objects used are 0, 1, 2, 0, 1, and so on.
            if (actualCrawlingObjectIndex >= maxCountOfCrawlingObject)
            {
                actualCrawlingObjectIndex = 0;
            }

            if (actualCrawlingObjectIndex >= crawlingTextPool.Count)
            {
                TextMeshProUGUI textGameObject = Instantiate(crawlingTextTemplate);
                textGameObject.transform.parent = transform;

                crawlingTextPool.Add(new CrawlingObject(textGameObject));
            }

            crawlingTextPool[actualCrawlingObjectIndex].Reset(startingPos);
            crawlingTextPool[actualCrawlingObjectIndex].CrawlingText(endingPos, duration, languageText, actualLineIndex, linesPerCrawlingObject, stringBuilder);

            actualCrawlingObjectIndex++;
            actualLineIndex += linesPerCrawlingObject;
            yield return new WaitForSecondsRealtime(spawnTimeInterval);
        }

        // Clearing the handle records that spawning ended on its own.
        spawningCor = null;
    }
}

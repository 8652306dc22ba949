/*
 * Runs a hold-and-release timing minigame for a workbench spot. StartMinigame shows the panel and
 * starts SpotFix, which shrinks a ring while interact is held and judges its scale on release.
 * Success finishes the current spot's melting, and failure is recorded as the player's fault.
 * FinishMinigame hides the panel and every message, and it also runs when the object is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using WBench;
using UltimateSurvivalMod;
using System.Collections;

public class SpotMinigame : MonoBehaviour
{
    [SerializeField] float speedScale = 2f;
    [SerializeField] float minScale = 0.55f, maxScale = 0.9f;
    [SerializeField] float startingScale = 1.6f, scaleBuffor = 1.4f;

    [SerializeField] private WorkbenchTable table = null;

    [SerializeField] private GameObject targetRing = null, movingRing = null;
    [SerializeField] private List<GameObject> textToShow = null;
    [SerializeField] private List<GameObject> textToShowFail = null;
    [SerializeField] private GameObject BoardBrokenText = null, minigameObject = null;

    public bool IsActive()
    {
        return minigameObject.activeSelf;
    }

    public void StartMinigame()
    {
        minigameObject.SetActive(true);
        StartCoroutine(SpotFix());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        FinishMinigame();
    }

    private void FinishRepair()
    {
        table.currentVariant.currentSpot.FinishMeltingSpot();
    }

    public void FinishMinigame()
    {
        minigameObject.SetActive(false);
        foreach (GameObject text in textToShow) {
            text.SetActive(false);
        }
        foreach (GameObject text in textToShowFail)
        {
            text.SetActive(false);
        }
        BoardBrokenText.SetActive(false);
    }

    public void SetIfBoardBroken()
    {
        BoardBrokenText.SetActive(true);
    }

    public void ResetAndHide()
    {
        StartCoroutine(FinishAfterTime());
    }

    IEnumerator FinishAfterTime()
    {
        yield return new WaitForSeconds(1f);
        FinishMinigame();
    }

    IEnumerator SpotFix()
    {
        // Each pass resets the ring. If interact is not held, or is released while the scale is
        // still above scaleBuffor, the loop repeats, so the player waits or retries from
        // startingScale.
        do
        {
            movingRing.transform.localScale = Vector3.one * startingScale;
            yield return null;
            while (GameControllerSecond.RewiredInput.inputVarDefault.interact)
            {
                movingRing.transform.localScale -= Vector3.one * speedScale * Time.deltaTime;
                // Holding until the ring vanishes counts as a failure and ends the minigame after
                // one second.
                if (movingRing.transform.localScale.x <= 0f)
                {
                    table.currentVariant.PlayersFault();
                    yield return new WaitForSeconds(1f);
                    FinishMinigame();
                    yield break;
                }
                yield return null;
            }
        } while (movingRing.transform.localScale.x > scaleBuffor);
        // The release window lies between minScale and maxScale. With the defaults (start 1.6,
        // speed 2 per second) the player must release after about 0.35 s and before about 0.53 s
        // of holding.
        if (movingRing.transform.localScale.x > minScale && movingRing.transform.localScale.x < maxScale)
        {
            FinishRepair();
            textToShow[UnityEngine.Random.Range(0, textToShow.Count)].SetActive(true);
        }
        else
        {
            table.currentVariant.PlayersFault();
            textToShowFail[0].SetActive(true);            
        }
        yield return new WaitForSeconds(2f);
        FinishMinigame();
    }
}

/*
 * Plays a short TV sequence when interacted with. After a brief blink, the news clip plays for 10
 * seconds; after another blink, the monitor is switched and disabled, OnNewsWatch fires, and a
 * follow-up clip is chosen. The NPC dialogue event decides that clip: once it has fired, dumbClip
 * plays, otherwise otherClip.
 */
using System.Collections;
using Evlemex.OccupyMars.Dialogue;
using UnityEngine;
using UnityEngine.Video;

public class CafeteriaTV : MonoBehaviour
{
    [SerializeField] private VideoPlayer videoPlayer;

    [SerializeField] private VideoClip newsClip;
    [SerializeField] private VideoClip dumbClip;
    [SerializeField] private VideoClip otherClip;

    [SerializeField] private GameObject rawImage;
    
    [SerializeField] private ChangeDialogueEvent npcNearTVDialogueEvent;

    private bool talkedToNpc = false;

    public event System.Action OnNewsWatch;

    public Monitor2 monitor;
    
    private void Start()
    {
        npcNearTVDialogueEvent.OnConversationIndexChange += ChangeTVStation;
    }

    public void OnInteract()
    {
        StartCoroutine(TVOn());
    }

    IEnumerator TVOn()
    {
        // Hiding rawImage for 0.25 seconds before it shows the new clip gives a blink.
        rawImage.SetActive(false);
        
        yield return new WaitForSeconds(0.25f);

        rawImage.SetActive(true);

        videoPlayer.clip = newsClip;

        yield return new WaitForSeconds(10);

        rawImage.SetActive(false);

        yield return new WaitForSeconds(0.25f);

        rawImage.SetActive(true);
        monitor.ChangeState(); 
        monitor.enabled = false;
        OnNewsWatch?.Invoke();
        
        if (!talkedToNpc)
        {
            videoPlayer.clip = otherClip;
        }
        else
        {
            videoPlayer.clip = dumbClip;
        }

        StopCoroutine(TVOn());
    }

    /// <summary>
    /// Runs on the first conversation index change only, since it unsubscribes itself. It also
    /// switches the screen to dumbClip straight away.
    /// </summary>
    private void ChangeTVStation()
    {
        videoPlayer.clip = dumbClip;
        talkedToNpc = true;
        
        npcNearTVDialogueEvent.OnConversationIndexChange -= ChangeTVStation;
    }
}

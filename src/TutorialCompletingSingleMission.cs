/*
 * A trigger zone that completes a tutorial quest when the player enters it while that quest is
 * current. When the start button is clicked, it deactivates itself if the tutorial has already
 * passed the quest, and it registers its collider with CrainManipulation's ignore list. Completing
 * the quest calls TutorialController.QuestEnd, deactivates the object and then invokes
 * DoWhenQuestIsEnd.
 */
using UnityEngine;
using UltimateSurvival;
using UnityEngine.Events;

public class TutorialCompletingSingleMission : MonoBehaviour {


    [Header("Mission to complete")]
    public TutorialController.QuestName questToCompleting;




    [Space(10)]
    [Header("Event after quest")]
    public UnityEvent DoWhenQuestIsEnd;
    [Header("OnTrggerEnter")]

    public bool reactAtPlayer = true;
    void Start () {
        DataManager.OnStartButtonClick += afterStart;
    }
	
	void OnDestroy () {
        DataManager.OnStartButtonClick -= afterStart;
    }

    public void afterStart()
    {
        // Strictly greater, so the zone stays active while its quest is the current one.
        if (TutorialController.Instance.currID >(int) questToCompleting)
        {
       
                gameObject.SetActive(false);
        }

        if (gameObject.GetComponent<Collider>())
        {
            MonoSingleton<CrainManipulation>.Instance.AddTriggerToIgnor(gameObject.GetComponent<Collider>());
        }

    }
    private void OnTriggerEnter(Collider other)
    {

        if (TutorialController.Instance.currID != (int)questToCompleting)
            return;
        // Needs both the Player tag and a PlayerEventHandler on the entering object.
        if (reactAtPlayer && other.transform.CompareTag("Player") && other.transform.GetComponent<PlayerEventHandler>())
            ColmpletQuest();
        
        
    }


    void ColmpletQuest()
    {
       
            TutorialController.Instance.QuestEnd();
       
        // An inactive object gets no more trigger events, so the quest cannot be completed twice
        // here.
        gameObject.SetActive(false);
        DoWhenQuestIsEnd.Invoke();




    }



}

/*
 * Watches a Fire every half second and, once its particle list is empty, deactivates the parent
 * object. The resulting OnDisable hides remaining Subfire pieces and raises PutOutFireQuestEnd.
 * The event is raised on any disable of this component.
 */
using System;
using UltimateSurvival;
using UnityEngine;

public class NewIntroFire : MonoBehaviour
{
    public Fire fire;
    private float time;

    public event Action PutOutFireQuestEnd;

    public void Init()
    {
        fire = GetComponent<Fire>();
    }
    
    private void OnDisable()
    {
        for (int i = 0; i < fire.mySubFire.Count; i++)
        {
            if(fire.mySubFire[i] != null)
                fire.mySubFire[i].HideFire();
        }

        PutOutFireQuestEnd?.Invoke();
    }

    private void Update()
    {
        time += Time.deltaTime;
        if (time > 0.5f)
        {
            time= 0f;
            if (fire)
            {
                if (fire.FireToDisable.Count == 0)
                    transform.parent.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Ends an intro mission fire once its Fire has been put out. Every half second, Update checks
 * whether the Fire's particle list is empty, as HideFire leaves it, and then deactivates the
 * parent object. That disables this component, and OnDisable reports to the mission controller and
 * hides each remaining Subfire. Init has to run first, since both handlers use what it stores.
 */
using Evlemex.OccupyMars.IntroMission;
using Evlemex.OccupyMars.Missions.Model;
using UltimateSurvival;
using UnityEngine;

public class IntroFire : MonoBehaviour
{
    private IntroBase.IntroMissionController missionController;
    private Fire mFire;
    private float time;

    public void Init(IntroBase.IntroMissionController value)
    {
        missionController = value;
        mFire = GetComponent<Fire>();
    }
    
    private void OnDisable()
    {
        missionController.CheckMissionFire();
        for (int i = 0; i < mFire.mySubFire.Count; i++)
        {
            if(mFire.mySubFire[i] != null)
                mFire.mySubFire[i].HideFire();
        }
    }

    private void Update()
    {
        time += Time.deltaTime;
        if (time > 0.5f)
        {
            time= 0f;
            if (mFire)
            {
                if (mFire.FireToDisable.Count == 0)
                    transform.parent.gameObject.SetActive(false);
            }
        }
    }
}

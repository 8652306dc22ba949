/*
 * Switches the attached Light off by day and on at night, checked on MainTimeControler's 10-minute
 * and forced events; both subscriptions are removed in OnDestroy.
 */
using UnityEngine;

public class Reflector : MonoBehaviour
{
    private Light _light;

    private void Start()
    {
        MainTimeControler.before10MinuteUpdateEvent += HourUpdate;
        MainTimeControler.forceBefore10MinuteEvent += HourUpdate;
        _light = GetComponent<Light>();
    }

    private void OnDestroy()
    {
        MainTimeControler.before10MinuteUpdateEvent -= HourUpdate;
        MainTimeControler.forceBefore10MinuteEvent -= HourUpdate;
    }

    private void HourUpdate()
    {
        if (MainTimeControler.isDay())
        {
            if (_light.enabled)
                _light.enabled = false;
        }
        else
        {
            if (!_light.enabled)
                _light.enabled = true;
        }
    }
}

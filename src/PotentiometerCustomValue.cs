/*
 * Supplies the input step and knob pose for Potentiometer. doWhenMove turns input into a change of
 * rotation and volume, convertVolumeToRotation turns the knob by that change, and listeners
 * receive the clamped volume.
 */
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Turns with the RJoyX and Horizontal axes. volume is kept between minValue and maxValue.
/// </summary>
public class PotentiometerCustomValue : Potentiometer
{
    public float minValue;
    /// <summary>
    /// Infinity by default, so only minValue, which defaults to 0, bounds volume until a limit is
    /// set.
    /// </summary>
    public float maxValue = Mathf.Infinity;

    private float oldRotation;
    /// <summary>
    /// Running sum of input steps that is never clamped, so the knob keeps turning at a limit while
    /// volume stays put.
    /// </summary>
    private float rotation;

    /// <summary>
    /// Turns by (rotation - oldRotation)*1000*speed degrees added to the current angle. Example:
    /// rotation 0.52, oldRotation 0.5 and speed 1 give 20 degrees. At Start oldRotation is 0, so the
    /// first call turns by rotation*1000*speed.
    /// </summary>
    public override void convertVolumeToRotation()
    {
        if (axis == Axis.X)
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x + ((rotation - oldRotation) * 1000) * speed,
                                                     transform.localEulerAngles.y,
                                                     transform.localEulerAngles.z);
        }
        else if (axis == Axis.Y)
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,
                                                     transform.localEulerAngles.y + ((rotation - oldRotation) * 1000) * speed,
                                                     transform.localEulerAngles.z);
        }
        else if (axis == Axis.Z)
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,
                                                     transform.localEulerAngles.y,
                                                     transform.localEulerAngles.z + ((rotation - oldRotation) * 1000) * speed);
        }
    }

    public override void Start()
    {
        // Seeds rotation so that the base Start poses the knob by the initial volume.
        rotation = volume;

        base.Start();
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        // Plays an interface sound on interaction, before the base handling.
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);
        base.OnInteract(player);
    }

    protected override void doWhenMove()
    {
        // Each axis is applied separately, so with both active, one call takes two steps and fires
        // the event twice.
        if (Input.GetAxis("RJoyX") != 0)
        {
            oldRotation = rotation;
            // change already includes speed, and convertVolumeToRotation multiplies by speed
            // again, so the angle is axis*speed²*1000 degrees. An axis value of 0.02 with speed 2
            // gives a change of 0.04 and 80 degrees.
            float change = Input.GetAxis("RJoyX") * speed;
            rotation += change;
            // With isActive false, the knob still turns, but volume is untouched and no event
            // fires.
            if (isActive)
            {
                volume += change;
                // Example: volume 9.5, maxValue 10 and change 1 clamp volume to 10, while rotation
                // still grows by the full 1.
                if (volume > maxValue)
                {
                    volume = maxValue;
                }
                else if (volume < minValue)
                {
                    volume = minValue;
                }
            }
            convertVolumeToRotation();
            if (isActive)
            {
                ToDoAfterChangeVolume.Invoke(volume);
            }
        }
        if (Input.GetAxis("Horizontal") != 0)
        {
            oldRotation = rotation;
            float change = Input.GetAxis("Horizontal") * speed;
            rotation += change;
            if (isActive)
            {
                volume += change;
                if (volume > maxValue)
                {
                    volume = maxValue;
                }
                else if (volume < minValue)
                {
                    volume = minValue;
                }
            }
            convertVolumeToRotation();
            if (isActive)
            {
                ToDoAfterChangeVolume.Invoke(volume);
            }
        }
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
        base.OnInteractEnd(player);
    }
}

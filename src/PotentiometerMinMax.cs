/*
 * Maps a 0–1 volume onto a rotation between minRotation and maxRotation about one axis, and lets
 * stick or keyboard input move that volume.
 */
using UltimateSurvival;
using UnityEngine;

public class PotentiometerMinMax : Potentiometer
{
    public float maxRotation = 180;
    public float minRotation;

    public override void Start()
    {
        // The base Start is not run; only the initial rotation is applied.
        convertVolumeToRotation();
    }

    /// <summary>
    /// Example: minRotation 0, maxRotation 180 and volume 0.25 on Axis.Y give a local rotation of
    /// (0, 45, 0).
    /// </summary>
    public override void convertVolumeToRotation()
    {
        if (axis == Axis.X)
        {
            // Zeroing first means the two unselected axes end at 0, because the next line reads
            // them back after this reset.
            transform.localEulerAngles = new Vector3(0, 0, 0);
            transform.localEulerAngles = new Vector3((minRotation + (volume * (maxRotation - minRotation))), transform.localEulerAngles.y, transform.localEulerAngles.z);
        }
        else if (axis == Axis.Y)
        {
            transform.localEulerAngles = new Vector3(0, 0, 0);
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, (minRotation + (volume * (maxRotation - minRotation))), transform.localEulerAngles.z);
        }
        else if (axis == Axis.Z)
        {
            transform.localEulerAngles = new Vector3(0, 0, 0);
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, (minRotation + (volume * (maxRotation - minRotation))));
        }
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        // The interface click sound plays before the base interaction starts.
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips);
        base.OnInteract(player);

    }

    protected override void doWhenMove()
    {
        if (Input.GetAxis("RJoyX") != 0)
        {
            // Stick and keyboard are applied one after the other in the same call, so both can
            // change volume in one frame; each is kept between 0 and 1.
            volume += Input.GetAxis("RJoyX") * speed;
            if (volume > 1)
                volume = 1;
            else if (volume < 0)
                volume = 0;
            convertVolumeToRotation();
            ToDoAfterChangeVolume.Invoke(volume);
        }
        if (Input.GetAxis("Horizontal") != 0)
        {
            volume += Input.GetAxis("Horizontal") * speed;
            if (volume > 1)
                volume = 1;
            else if (volume < 0)
                volume = 0;

            convertVolumeToRotation();
            ToDoAfterChangeVolume.Invoke(volume);
        }
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
        base.OnInteractEnd(player);
    }

}

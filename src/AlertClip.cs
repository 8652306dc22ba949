/// <summary>
/// Named slots of SoundManager.alertsClips (the AI voice lines). The clip list is filled in the scene in this order.
/// </summary>
public enum AlertClip
{
    HELMET_GAIN,
    HELMET_O2_ENABLED,
    DEATH_REASON_OXYGEN
}

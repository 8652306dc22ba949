/// <summary>
/// Two actions for an iris opener: play a lever animation and discard left-hand aim.
/// </summary>
public interface IIrisOpener
{
    void PlayLeverAnimation();
    void DiscardLHandAim();
}

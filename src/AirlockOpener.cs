/*
 * Toggles the airlock door on interaction. It plays an interface click, flips the animator's Open
 * flag, and starts or stops the room swap to match.
 */
using UltimateSurvival;
using UltimateSurvivalMod;


public class AirlockOpener : AirlockBase
{

    public override void OnInteract(PlayerEventHandler player)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
        if (isEndDoor && !AirlockAnimator.GetBool("Open"))
        {
            if (isInside())
            {
                this.SwitchAirlockState();
            }
            else
            {
                this.SwitchAirlockState();
            }
        }
        else
        {
            this.SwitchAirlockState();
        }
    }

    /// <summary>
    /// A toggle is allowed when no door is marked open globally or this door is the open one. It
    /// also needs GameController's doorAnimation to be absent or closed; otherwise the helmet GUI
    /// shows its open-door text. After a toggle, the global isDoorOpen mirrors this door. For an
    /// end door, opening sets the player Outside, while closing recomputes the state from the room
    /// points.
    /// </summary>
    public void SwitchAirlockState()
    {
        if ((GameControllerSecond.Instance.isDoorOpen && AirlockAnimator.GetBool("Open")) || !GameControllerSecond.Instance.isDoorOpen)
        {
            if (GameController.Instance.doorAnimation == null || !GameController.Instance.doorAnimation.AirlockAnimator.GetBool("Open"))
            {
                AirlockAnimator.SetBool("Open", !AirlockAnimator.GetBool("Open"));
                GameControllerSecond.Instance.isDoorOpen = AirlockAnimator.GetBool("Open");


                if (AirlockAnimator.GetBool("Open"))
                {
                    this.startSwap();

                }
                else
                {
                    this.stopSwap();
                }

                if (isEndDoor)
                {
                    if (AirlockAnimator.GetBool("Open"))
                    {
                        GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;

                    }
                    else
                    {
                        setPlayerinOrOutRoom();
                    }
                }
                return;
            }
        }
        GameControllerSecond.helmetGUI.enableOpenDoorText();
    }


}

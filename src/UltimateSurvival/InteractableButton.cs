using UnityEngine;
using UnityEngine.Events;

namespace UltimateSurvival
{
    public class InteractableButton : InteractableObject
    {
        [System.Serializable]
        public class myIntEvent : UnityEvent<InteractableButton> { };

        public Animator animator;
        public bool isActive = true;
        public bool isOn = true;

        [SerializeField]
        public myIntEvent ToDoAfterClick;


        /// <summary>
        /// Called when the button is enabled
        /// </summary>
        public void OnEnable()
        {
            if (animator)
            {
                // Re-syncs the animator with isOn each time the object is enabled.
                animator.SetBool("On", isOn);
            }
        }

        /// <summary>
        /// Called when player interacts with the button.
        /// </summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            if (!isActive)
            {
                return;
            }

            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
                MonoSingleton<SoundManager>.Instance.interfaceClips,5);
            doOninteract();
            ToDoAfterClick.Invoke(this);
        }

        /// <summary>
        /// Toggles the state and the animation without playing the sound or invoking the event.
        /// </summary>
        public void doOninteract()
        {
            isOn = !isOn;
            if (animator)
                animator.SetBool("On", isOn);
        }
    }
}

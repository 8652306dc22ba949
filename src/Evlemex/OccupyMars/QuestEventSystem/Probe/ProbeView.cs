/*
 * Scene component for a spawned probe. It sets how the probe looks when it appears, reports and
 * sets whether the rocket part is active, plays a sound while the player stands in its trigger,
 * and lets the data record subscribe once to the loot door's open/close event. Its save identifier
 * is built from the ID passed to Initialize.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Evlemex.OccupyMars.DynamicSaveHelpers;

namespace Evlemex.OccupyMars.QuestEventSystem.Probe
{
    public class ProbeView : MonoBehaviour, IIdentifyable
    {
        [SerializeField] private GameObject Object;
        [SerializeField] private GameObject Crater;
        [SerializeField] private GameObject Rocker;
        [SerializeField] private GameObject FlyEffect;
        [SerializeField] private GameObject RocketFly;
        [SerializeField] private AudioSource AudioSource;
        [field: SerializeField] public ResourcesSourcue ResourcesSourcue { get; private set; }
        [SerializeField] private Door doorWithLoot;

        /// <summary>
        /// Tracks whether the door listener is attached, so repeated enable calls add it only once.
        /// </summary>
        private bool endEventListenerSetted = false;
        public int ID { get; private set; }

        /// <summary>
        /// For example, ID 7 gives "EnviroData?tag=ProbeView7".
        /// </summary>
        public string GetSaveIdentifier()
        {
            return "EnviroData?tag=" + "ProbeView" + ID;
        }

        public void Initialize(int id)
        {
            ID = id;
        }

        public void SetRockerActive(bool active)
        {
            Rocker.SetActive(active);
        }

        /// <summary>
        /// Both paths match the object's rotation to the spawn point. A loaded probe only shows its
        /// crater. A new probe turns the fly effect toward the local player on the horizontal
        /// plane, matches the crater's yaw to it, and starts the rocket flight.
        /// </summary>
        public void StartCondition(GameObject pointWhereSpawned, bool isLoaded)
        {
            if (isLoaded)
            {
                Object.transform.eulerAngles = new Vector3(pointWhereSpawned.transform.eulerAngles.x, pointWhereSpawned.transform.eulerAngles.y, pointWhereSpawned.transform.eulerAngles.z);
                Crater.SetActive(true);
            }
            else
            {
                Object.transform.eulerAngles = new Vector3(pointWhereSpawned.transform.eulerAngles.x, pointWhereSpawned.transform.eulerAngles.y, pointWhereSpawned.transform.eulerAngles.z);
                FlyEffect.transform.LookAt(GameController.LocalPlayer.transform.position);
                // Keeps only the yaw, so the effect stays level even when the player is above or
                // below the probe.
                FlyEffect.transform.eulerAngles = new Vector3(0, FlyEffect.transform.eulerAngles.y, 0);
                Crater.transform.eulerAngles = new Vector3(Crater.transform.eulerAngles.y, FlyEffect.transform.eulerAngles.y, Crater.transform.eulerAngles.y);
                RocketFly.SetActive(true);
            }
        }

        public bool IsRockerActive()
        {
            // Returns false when no rocket object is assigned.
            return Rocker != null ? Rocker.activeSelf : false;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders on the player layer start the sound, and a missing AudioSource is
            // skipped.
            if (other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
            {
                if (AudioSource != null)
                {
                    AudioSource.clip = SoundManager.Instance.envClips[35];
                    AudioSource.Play();
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
            {
                if (AudioSource != null)
                {
                    AudioSource.Stop();
                }
            }
        }

        /// <summary>
        /// Passing true subscribes the callback unless one is already attached. Passing false
        /// always clears the flag and removes the callback.
        /// </summary>
        public void SetEndEventListener(bool value, UnityEngine.Events.UnityAction<Door> call)
        {
            if (value)
            {
                if (endEventListenerSetted == false)
                {
                    endEventListenerSetted = true;
                    doorWithLoot.DoOnOpenClose.AddListener(call);
                }
            }
            else
            {
                endEventListenerSetted = false;
                doorWithLoot.DoOnOpenClose.RemoveListener(call);
            }
        }
    }
}

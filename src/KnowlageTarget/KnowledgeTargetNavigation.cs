using UnityEngine;
using KnowlageBase;
using System.Collections;
using UltimateSurvivalMod;
using UltimateSurvival;
using static Evlemex.OccupyMars.Utils.Keys.Keys;

namespace KnowlageTarget
{
    /// <summary>
    /// This component need to be bind into object
    /// in which you want to throw interactableTarget
    /// </summary>
    public class KnowledgeTargetNavigation : MonoBehaviour
    {
        public KeyTranslation objectTranslation; //name of object
        /// <summary>
        /// LOD indices at or below this value show the marker. Index 0 is the most detailed LOD.
        /// </summary>
        public int navigationsThreshold;    //number of max lod, from which target will be apeared
        public string knowledgeSection;

        private LODGroup lodGroup;
        private bool targetIsVisible = false; //True if it's exist on UI
        private bool wasShow = false;
        private bool canOpen = true;
        private AnimatorStateInfo currState;

        void Start()
        {
            // A LODGroup on this same object is required.
            lodGroup = GetComponent<LODGroup>();

            Invoke("Initialize", 0.3f);
        }

        private void Initialize()
        {
            //This need to be because LODgroup doesn't has listener
            //For lod change event (bool type change)
            LOD[] lods = lodGroup.GetLODs();

            for (int i = 0; i < lods.Length; i++)
            {
                if (lods[i].renderers[0])
                {
                    // Only the first renderer of each LOD gets a listener, and it reports that
                    // LOD's index.
                    lods[i].renderers[0].gameObject.AddComponent<KnowledgeTargetLodListener>().Init(this, i);
                }
            }

            // The save holds a comma-separated list of sections already seen. A seen section never
            // shows its marker again.
            if (ES2.Exists("GameData?tag=KnowledgeTargets"))
                this.wasShow = CheckExistInSave(ES2.Load<string>("GameData?tag=KnowledgeTargets"));
        }

        public void OnLodChange(int newLod)
        {
            if (wasShow)
            {
                return;
            }

            if (newLod <= navigationsThreshold)
            {
                // Guards against registering the same marker twice.
                if (!targetIsVisible)
                {
                    MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(this.transform, TargetType.Knowledge);
                    targetIsVisible = true;
                }
            }
            else
            {
                TryRemoveTarget();
            }
        }

        public bool InformationWasShow()
        {
            return wasShow;
        }

        /// <summary>
        /// This method will be invoked when interation button will pressed
        /// </summary>
        public void Interact()
        {

            //if player is inside vehicle we don't want to be able to open it
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle || PlayerTouchscreen.Instance.opened)
            {
                return;
            }

            // While dragging, the drag must stop successfully before the tablet can open.
            if (GameController.LocalPlayer.SelectedDragableObject.Get() != null && !GameController.LocalPlayer.DragObject.TryStop())
            {
                return;
            }

            //canOpen was created to dont bee abble to open tablet if player is trying to getup
            if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
            {
                GameControllerSecond.cameraTypeToggler.changeCamera();

            }

            currState = PlayerAnimatorController.Instance.animator.GetCurrentAnimatorStateInfo(0);

            // When crouching, the player first stands up and the coroutine opens the tablet.
            // canOpen stops repeated presses from starting more coroutines.
            if (PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.CROUCH) && canOpen)
            {
                canOpen = false;
                StartCoroutine(StandupSequence());
                Debug.Log("treee");
            }

            // The tablet opens right away only when the player is standing in Locomotion, grounded
            // and not jumping.
            if (currState.IsName("Locomotion") && !PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.JUMP) && PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.GROUNDED) && !PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.CROUCH))
            {
                OpenTablet();
            }
        }

        private IEnumerator StandupSequence()
        {
            GameController.LocalPlayer.Crouch.TryStop();

            // Polls the animator once per frame until the stand-up reaches Locomotion.
            while (!currState.IsName("Locomotion"))
            {
                currState = PlayerAnimatorController.Instance.animator.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }

            OpenTablet();
        }

        private void OpenTablet()
        {
            // canOpen stays false until ShowKnowledge resets it 0.33 s later.
            canOpen = false;
            wasShow = true;
            PlayerTouchscreen.Instance.Show();

            TargetManager.RemoveTransformTarget(this.transform);
            Invoke("ShowKnowledge", 0.33f);
        }

        private void ShowKnowledge()
        {

            TrySave();

            canOpen = true;

            //Will activate window of information about given section
            PlayerTouchscreen.Instance.PipboyChangePanelGroup.EnableGroup("KnowLedge");
            GameControllerSecond.KnowledgeController.ActivateGivenSection(knowledgeSection);
        }
        private void TrySave()
        {
            // Entries are joined with commas, e.g. "a" becomes "a,b". A section already in the
            // list is not added again.
            string save = "";
            if (ES2.Exists("GameData?tag=KnowledgeTargets"))
            {
                save = ES2.Load<string>("GameData?tag=KnowledgeTargets");
                if (this.CheckExistInSave(save))
                {
                    return;
                }
                save += ",";
            }
            save += this.knowledgeSection;

            ES2.Save<string>(save, "GameData?tag=KnowledgeTargets");
        }

        private bool CheckExistInSave(string data)
        {
            // Entries match exactly, so a section name containing a comma would never match.
            var sav = data.Split(',');
            foreach (var s in sav)
            {
                if (s == this.knowledgeSection)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// That method removes target if target exists
        /// </summary>
        private void TryRemoveTarget()
        {
            if (targetIsVisible)
            {
                TargetManager.RemoveTransformTarget(this.transform);
                targetIsVisible = false;
            }
        }

        private void OnDestroy()
        {
            // Destroying the object also removes its marker.
            TryRemoveTarget();
        }
    }
}

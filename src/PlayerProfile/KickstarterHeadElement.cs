/*
 * Wraps one head model instance so other code can reach and show or hide its face, hair, beard,
 * long beard and balaclava parts. Serialized fields name the bundle and model and say whether the
 * model has a long beard. Init must run before the layer and toggle methods: it picks child
 * renderers by fixed child index, resets the head's local rotation and scale, applies a fixed
 * local offset, and adds CopyTransforms components to the deep children named "head" and
 * "neck_01". The toggle methods then switch those parts on or off.
 */
using UltimateSurvival;
using UnityEngine;

namespace PlayerProfile
{
    [System.Serializable]
    public class KickstarterHeadElement
    {
        [SerializeField] string kickstarterBundleName;
        [SerializeField] string kickstarterModelName;

        public GameObject KickstarterMainHead { get => kickstarterMainHead; }

        [SerializeField] bool hasLongBeard;

        GameObject kickstarterMainHead;
        SkinnedMeshRenderer face;
        SkinnedMeshRenderer hair;
        SkinnedMeshRenderer beard;
        SkinnedMeshRenderer longBeard;
        GameObject balaclava;

        CopyTransforms neckCopyTransforms;
        CopyTransforms headCopyTransforms;

        public SkinnedMeshRenderer Face { get => face; }
        public SkinnedMeshRenderer Hair { get => hair; }
        public SkinnedMeshRenderer Beard { get => beard; }
        public SkinnedMeshRenderer LongBeard { get => longBeard; }
        public CopyTransforms NeckCopyTransforms { get => neckCopyTransforms; }
        public CopyTransforms HeadCopyTransforms { get => headCopyTransforms; }
        public string NeckElementName { get => neckElementName; }
        public string HeadElementName { get => headElementName; }

        /// <summary>
        /// Bone names looked up under the head by AttachNecessaryScripts and exposed so callers
        /// know which bones carry the CopyTransforms components.
        /// </summary>
        string neckElementName = "neck_01";
        string headElementName = "head";
        public string KickstarterBundleName { get => kickstarterBundleName; }
        public string KickstarterModelName { get => kickstarterModelName;}

        /// <summary>
        /// Local position given to the head in Init, after its rotation and scale are reset to
        /// identity and one.
        /// </summary>
        Vector3 kickstarterHeadOffset = new Vector3(-0.0059f, 0.0038f, 0.0304f);

        /// <summary>
        /// Copies only the three serialized settings; renderers, balaclava and CopyTransforms stay
        /// null until Init is called on the copy.
        /// </summary>
        public KickstarterHeadElement(KickstarterHeadElement copyElement)
        {
            kickstarterBundleName = copyElement.kickstarterBundleName;
            kickstarterModelName = copyElement.kickstarterModelName;
            hasLongBeard = copyElement.hasLongBeard;
        }

        public void Init(GameObject kickstarterMainHead)
        {
            this.kickstarterMainHead = kickstarterMainHead;
            // Child order depends on the model: with a long beard it sits at index 3, shifting
            // hair from 5 to 6 and face from 6 to 7.
            face = kickstarterMainHead.transform.GetChild(hasLongBeard ? 7 : 6).GetComponent<SkinnedMeshRenderer>();
            hair = kickstarterMainHead.transform.GetChild(hasLongBeard ? 6 : 5).GetComponent<SkinnedMeshRenderer>();
            beard = kickstarterMainHead.transform.GetChild(2).GetComponent<SkinnedMeshRenderer>();
            balaclava = kickstarterMainHead.transform.GetChild(1).gameObject;

            // Without a long beard this stays null, which is why every later use checks
            // hasLongBeard first.
            if(hasLongBeard)
            longBeard = kickstarterMainHead.transform.GetChild(3).GetComponent<SkinnedMeshRenderer>();

            kickstarterMainHead.transform.localRotation = Quaternion.identity;
            kickstarterMainHead.transform.localScale = Vector3.one;
            kickstarterMainHead.transform.localPosition = kickstarterHeadOffset;

            AttachNecessaryScripts();
        }

        void AttachNecessaryScripts()
        {
            // Components are added on each call, so calling Init twice on one head leaves two
            // CopyTransforms per bone.
            CopyTransforms headCopyTransforms = kickstarterMainHead.transform.FindDeepChild(headElementName).gameObject.AddComponent<CopyTransforms>();
            this.headCopyTransforms = headCopyTransforms;

            CopyTransforms neckCopyTransforms = kickstarterMainHead.transform.FindDeepChild(neckElementName).gameObject.AddComponent<CopyTransforms>();
            this.neckCopyTransforms = neckCopyTransforms;
        }

        public void ChangeLayerInAllChild(int layerIndex)
        {
            kickstarterMainHead.transform.SetLayerForAllChildren(layerIndex);
        }

        /// <summary>
        /// Turning the balaclava on hides hair and long beard and turning it off shows them again;
        /// the short beard is left as it is.
        /// </summary>
        public void SetBalaclavaActive(bool value)
        {
            balaclava.SetActive(value);
            hair.gameObject.SetActive(!value);
            if (hasLongBeard)
                longBeard.gameObject.SetActive(!value);
        }

        public void ToggleDisplayHair(bool isOn)
        {
            hair.gameObject.SetActive(isOn);
        }

        /// <summary>
        /// The long beard follows the short beard only when the model has one.
        /// </summary>
        public void ToggleDisplayBeard(bool isOn)
        {
            beard.gameObject.SetActive(isOn);
            if (hasLongBeard)
                longBeard.gameObject.SetActive(isOn);
        }

        public void ToggleDisplayHead(bool isOn)
        {
            kickstarterMainHead.SetActive(isOn);
        }
    }
}

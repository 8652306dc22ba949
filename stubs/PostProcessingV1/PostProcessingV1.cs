// Stand-in for Unity's older Post Processing Stack (v1): the profile of switchable effect models and the camera behaviour that uses one (nothing is rendered).
using System;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    /// <summary>One effect of a profile, switched on or off.</summary>
    [Serializable]
    public class PostProcessingModel
    {
        public bool enabled;
    }

    /// <summary>The effects a camera's PostProcessingBehaviour applies.</summary>
    public class PostProcessingProfile : ScriptableObject
    {
        public PostProcessingModel antialiasing = new PostProcessingModel();
        public PostProcessingModel ambientOcclusion = new PostProcessingModel();
        public PostProcessingModel screenSpaceReflection = new PostProcessingModel();
        public PostProcessingModel depthOfField = new PostProcessingModel();
        public PostProcessingModel motionBlur = new PostProcessingModel();
        public PostProcessingModel eyeAdaptation = new PostProcessingModel();
        public PostProcessingModel bloom = new PostProcessingModel();
        public PostProcessingModel colorGrading = new PostProcessingModel();
        public PostProcessingModel userLut = new PostProcessingModel();
        public PostProcessingModel chromaticAberration = new PostProcessingModel();
        public PostProcessingModel grain = new PostProcessingModel();
        public PostProcessingModel vignette = new PostProcessingModel();
        public PostProcessingModel dithering = new PostProcessingModel();
    }

    /// <summary>Sits on a camera and applies its profile.</summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

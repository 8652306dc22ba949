// Stand-in for the EZ Camera Shake asset: the shaker keeps its shake instances, fades them in and out and offsets its transform by their sum.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public enum CameraShakeState { FadingIn, FadingOut, Sustained, Inactive }

    /// <summary>One shake: faded in, then faded out at once (a one-off) or held until StartFadeOut (sustained).</summary>
    public class CameraShakeInstance
    {
        public float Magnitude, Roughness;
        public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public bool DeleteOnInactive = true;
        float fadeInDuration, fadeOutDuration, currentFadeTime, tick;
        bool sustain, fadingOut;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            fadeInDuration = fadeInTime;
            fadeOutDuration = fadeOutTime;
            currentFadeTime = fadeInTime > 0 ? 0f : 1f;
            tick = Random.Range(-100f, 100f);
        }

        internal static CameraShakeInstance Sustained(float magnitude, float roughness, float fadeInTime)
            => new CameraShakeInstance(magnitude, roughness, fadeInTime, 0f) { sustain = true };

        public CameraShakeState CurrentState =>
            fadingOut ? (currentFadeTime > 0 ? CameraShakeState.FadingOut : CameraShakeState.Inactive)
            : currentFadeTime < 1 ? CameraShakeState.FadingIn : CameraShakeState.Sustained;

        public void StartFadeOut(float fadeOutTime)
        {
            fadeOutDuration = fadeOutTime;
            sustain = false;
            fadingOut = true;
        }

        /// <summary>Advances the fade by one frame and gives this frame's offset.</summary>
        public Vector3 UpdateShake()
        {
            float dt = Time.deltaTime;
            if (!fadingOut)
            {
                if (currentFadeTime < 1) currentFadeTime = fadeInDuration > 0 ? currentFadeTime + dt / fadeInDuration : 1f;
                if (currentFadeTime >= 1 && !sustain) fadingOut = true;
            }
            else currentFadeTime = fadeOutDuration > 0 ? currentFadeTime - dt / fadeOutDuration : 0f;
            currentFadeTime = Mathf.Clamp01(currentFadeTime);
            tick += dt * Roughness;
            Vector3 amount = new Vector3(Mathf.PerlinNoise(tick, 0) - 0.5f, Mathf.PerlinNoise(0, tick) - 0.5f, Mathf.PerlinNoise(tick, tick) - 0.5f);
            float scale = Magnitude * currentFadeTime;
            return new Vector3(amount.x * PositionInfluence.x, amount.y * PositionInfluence.y, amount.z * PositionInfluence.z) * scale;
        }
    }

    /// <summary>Shakes the transform it sits on (usually the camera's parent) around RestPositionOffset.</summary>
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance { get; private set; }
        public Vector3 RestPositionOffset = Vector3.zero;
        readonly List<CameraShakeInstance> cameraShakeInstances = new List<CameraShakeInstance>();

        void Awake() { Instance = this; }

        void Update()
        {
            Vector3 offset = Vector3.zero;
            for (int i = 0; i < cameraShakeInstances.Count; i++)
            {
                CameraShakeInstance c = cameraShakeInstances[i];
                if (c.CurrentState == CameraShakeState.Inactive && c.DeleteOnInactive) { cameraShakeInstances.RemoveAt(i--); continue; }
                offset += c.UpdateShake();
            }
            // Only the position is offset; EZ Camera Shake also rotates the transform by each
            // instance's rotation influence, which this stub's instances do not have.
            transform.localPosition = RestPositionOffset + offset;
        }

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            cameraShakeInstances.Add(shake);
            return shake;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
            => Shake(new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime));

        /// <summary>Starts a shake that is held until its StartFadeOut.</summary>
        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
            => Shake(CameraShakeInstance.Sustained(magnitude, roughness, fadeInTime));

        void OnDestroy() { if (Instance == this) Instance = null; }
    }
}

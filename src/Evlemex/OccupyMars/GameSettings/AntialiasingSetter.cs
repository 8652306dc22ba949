/*
 * Applies the antialiasing mode chosen in the settings to the PostProcessLayer on the same
 * GameObject. Awake caches the layer and subscribes to Graphics.OnAntialiasingChanged, and
 * OnDestroy removes that handler. The event is reached through its type, so the handler would stay
 * registered after this component is gone if OnDestroy did not remove it. Each setter mode becomes
 * a layer antialiasing mode, plus a quality level for the SMAA and FSR modes.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Evlemex.OccupyMars.GameSettings
{
	[RequireComponent(typeof(PostProcessLayer))]
	public class AntialiasingSetter : MonoBehaviour 
	{
		/// <summary>
		/// The order of these values matters: Disable and FastApproximate are cast straight to the
		/// layer's enum, and the three SubPixel values must stay consecutive for the subtraction
		/// below.
		/// </summary>
		public enum AntialiasingSetterMode
		{
			Disable,
			FastApproximate,
			Temporal,
			SubPixelLow,
			SubPixelMedium,
			SubPixelHigh,
			FidelityFXSuperResolutionBalanced,
			FidelityFXSuperResolutionQuality,
			FidelityFXSuperResolutionUltra
		}

		private PostProcessLayer postProcessLayer;

		private void Awake()
		{
			postProcessLayer = GetComponent<PostProcessLayer>();
			
			Graphics.OnAntialiasingChanged += OnAntialiasingChanged;
		}

		private void OnAntialiasingChanged(AntialiasingSetterMode mode)
		{
			switch (mode)
			{
				case AntialiasingSetterMode.Disable:
				case AntialiasingSetterMode.FastApproximate:
					// This cast relies on Disable (0) and FastApproximate (1) having the same
					// values as the layer's None and FastApproximateAntialiasing members.
					postProcessLayer.antialiasingMode = (PostProcessLayer.Antialiasing)mode;
					break;
				case AntialiasingSetterMode.Temporal:
					postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
					break;
				case AntialiasingSetterMode.SubPixelLow:
				case AntialiasingSetterMode.SubPixelMedium:
				case AntialiasingSetterMode.SubPixelHigh:
					postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
					// The offset from SubPixelLow picks the SMAA quality. For example,
					// SubPixelMedium (4) minus SubPixelLow (3) gives 1, which is Medium, while Low
					// gives 0 and High gives 2.
					postProcessLayer.subpixelMorphologicalAntialiasing.quality = (SubpixelMorphologicalAntialiasing.Quality)(mode - AntialiasingSetterMode.SubPixelLow);
					break;
				case AntialiasingSetterMode.FidelityFXSuperResolutionBalanced:
					postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FidelityFXSuperResolution;
					postProcessLayer.superResolution.qualityMode = FidelityFX.Fsr2.QualityMode.Balanced;
					break;
				case AntialiasingSetterMode.FidelityFXSuperResolutionQuality:
					postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FidelityFXSuperResolution;
					postProcessLayer.superResolution.qualityMode = FidelityFX.Fsr2.QualityMode.Quality;
					break;
				case AntialiasingSetterMode.FidelityFXSuperResolutionUltra:
					postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FidelityFXSuperResolution;
					postProcessLayer.superResolution.qualityMode = FidelityFX.Fsr2.QualityMode.UltraQuality;
					break;
			}
		}

		private void OnDestroy()
		{
			Graphics.OnAntialiasingChanged -= OnAntialiasingChanged;
		}
	}
}

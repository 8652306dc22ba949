/*
 * A door that, when opened from closed, plays a decompression sound, waits timeToDecompress
 * seconds and starts particles before running the base door interaction without animation. Any
 * additional component returning false stops the interaction before anything happens.
 */
using UnityEngine;
using System.Collections;
using UltimateSurvival;
using UltimateSurvival.Building;

public class VehicleDoor : Door
{
	[SerializeField] private ParticleSystem decompressionParticles;
	[SerializeField] private AudioSource audioDecompress;
	[SerializeField] private float timeToDecompress = 1f;
	[SerializeField] private bool doDecompressAndShowParticles = true;
	[SerializeField] private bool openOnExit = false;

	//properties
	public bool DoDecompressAndShowParticles { get => doDecompressAndShowParticles; set => doDecompressAndShowParticles = value; }
	public bool OpenOnExit => openOnExit;

	//methods
	protected override void onInteractBase(PlayerEventHandler player, bool useAnimation)
	{
		foreach (DoorAdditionalComponent additionalComponent in additionalComponents)
		{
			if (!additionalComponent.OnInteract(this))
				return; //return without doing anything , as another component has locked access
		}

		StartCoroutine(DecompressionCoroutine(player));

	}

	private IEnumerator DecompressionCoroutine(PlayerEventHandler player)
	{

		// Closing, a disabled effect, or a call before m_NextTimeCanInteract skips the wait and
		// goes straight to the base interaction.
		if (!m_Open && DoDecompressAndShowParticles && Time.time > m_NextTimeCanInteract)
		{
			audioDecompress.Play();
			yield return new WaitForSeconds(timeToDecompress);
			decompressionParticles.Play();
		}

		base.onInteractBase(player, false);
	}
}

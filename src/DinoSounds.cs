/*
 * Each public method plays one configured GameSound at the object's current world position with
 * its matching volume.
 */
using UnityEngine;

public class DinoSounds : MonoBehaviour {

	[SerializeField] public GameSound attackSound;
	[SerializeField] public GameSound stepSound;
	[SerializeField] public GameSound startSound;
	[SerializeField] public GameSound deathSound;
	/// <summary>
	/// Volumes go straight to SoundManager.PlaySoundAt and default to full volume, 1.
	/// </summary>
	[SerializeField] public float attackVolume = 1f;
	[SerializeField] public float stepVolume = 1f;
	[SerializeField] public float startVolume = 1f;
	[SerializeField] public float deathVolume = 1f;

	public void PlayAttackSound()
	{
		SoundManager.PlaySoundAt(attackSound, transform.position, attackVolume);
	}

	public void PlayStepSound()
	{
		SoundManager.PlaySoundAt(stepSound, transform.position, stepVolume);
	}

	public void PlayStartSound()
	{
		SoundManager.PlaySoundAt(startSound, transform.position, startVolume);
	}

	public void PlayDeathSound()
	{
		SoundManager.PlaySoundAt(deathSound, transform.position, deathVolume);
	}

}

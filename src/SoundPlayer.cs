/*
 * Plays one-shot clips through one AudioSource, and whichever instance wakes last becomes the
 * static Instance.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
	public static SoundPlayer Instance;

	private AudioSource m_audioSource;

	void Awake()
	{
		Instance = this;
		m_audioSource = GetComponent<AudioSource> ();
	}

	public void Play(AudioClip clip)
	{
		m_audioSource.PlayOneShot (clip);
	}
}

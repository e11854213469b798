using UnityEngine;


/// <summary>
/// Plays the music and sound effects that the enums name; the clip arrays follow the enums' order.
/// </summary>
public class AudioManager : MonoBehaviour {

	public static AudioManager instance;

	public enum AmbientMusic { MenuMusic }
	public enum SoundEffects { Click, Dialog, Money }

	public AudioSource MusicSource;
	public AudioSource EffectsSource;
	public AudioClip[] Music;
	public AudioClip[] Effects;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void PlayMusic(AmbientMusic music)
	{
		MusicSource.clip = Music[(int)music];
		MusicSource.loop = true;
		MusicSource.Play();
	}

	public void PlaySoundEffect(SoundEffects effect)
	{
		EffectsSource.PlayOneShot(Effects[(int)effect]);
	}
}

using UnityEngine;
using System.Collections.Generic;

public class AudioRandomScript : MonoBehaviour {

	/// <summary>
	/// The list of sounds we will play.
	/// </summary>
	public List<AudioClip> sons;

	/// <summary>
	/// The audio source track.
	/// </summary>
	public AudioSource audiosource;

	/// <summary>
	/// Boolean to decide if we want to pay the sound when this script wiill wake up.
	/// </summary>
	public bool playOnAwake;

	// Use this for initialization
	void Start()
	{
		PlayOneSoundRandom ();
	}
	
	public void PlayOneSoundRandom () {
		// The int overload excludes the maximum, so any clip can be picked. An empty list throws.
		AudioClip s = sons [Random.Range (0, sons.Count)];
		audiosource.PlayOneShot (s);


	}
}

using System.Collections.Generic;
using UnityEngine;

public class AudioPlaylistScript:MonoBehaviour
{	

	/*The list of songs that I want to implement*/
	public List<AudioClip> playlist;
	
	/*The sound source used to play the song*/
	public AudioSource audiosource;

	/*the index of the song that is currently played*/	
	public int index;

	/*Plays the next song once the one before has ended*/
	private void Update ()
	{
		if (!audiosource.isPlaying) {
			PlayOneShotPlaylist ();
		}
	}

	/// <summary>
	/// Plays the current clip, then advances index, wrapping to 0 after the last clip; an empty
	/// playlist throws.
	/// </summary>
	private void PlayOneShotPlaylist ()
	{
		audiosource.PlayOneShot (playlist [index]);
		index++;

		if (index == playlist.Count) {
			index = 0;
		}
	}

}

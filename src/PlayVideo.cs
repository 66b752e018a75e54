/*
 * Shows a MovieTexture on this GameObject's RawImage and plays its sound track through the same
 * object's AudioSource. VideoPlay starts the movie and the sound together, then runs a coroutine
 * that yields every frame until the movie stops playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayVideo : MonoBehaviour {

    public MovieTexture movie;

	// Use this for initialization
	void Start () {
        GetComponent<RawImage>().texture = movie;
        GetComponent<AudioSource>().clip = movie.audioClip;
	}
	
    IEnumerator waitEndVideo ()
    {
        while ( movie.isPlaying) { yield return new WaitForEndOfFrame(); }
    }

    public void VideoPlay()
    {
        movie.Play();
        GetComponent<AudioSource>().Play();
        StartCoroutine(waitEndVideo());
    }
	
}

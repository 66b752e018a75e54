/*
 * Makes a light flash with a spark burst at random intervals. SparkOn loops forever, waiting a
 * random time between waitTime.x and waitTime.y, then starts PointLightOnOff. That coroutine ramps
 * intensity from lightIntensMaxMin.x to .y, emits 25 to 49 particles and plays the sound, holds
 * for lightWaitTime, then ramps back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectricSparkController : MonoBehaviour 
{
	public float lightChangeSpeed = 5f;
	public Vector2 waitTime;
	public Vector2 lightIntensMaxMin;
	public float lightWaitTime;

	private ParticleSystem particles;
	private Light pointLight;
	private AudioSource audioSource;

	void Start () 
	{
		particles = GetComponent<ParticleSystem>();
		pointLight = GetComponent<Light>();
		audioSource = GetComponent<AudioSource>();
		StartCoroutine(SparkOn());
	}
	
	IEnumerator SparkOn()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(waitTime.x, waitTime.y));
			// SparkOn does not wait for the flash to finish, so a wait shorter than a flash lets
			// two flashes run at once.
			StartCoroutine(PointLightOnOff());
		}
	}

	IEnumerator PointLightOnOff()
	{
		float lerper = 0;
		// Clamp01 lands exactly on 1, so the != test ends; with lightChangeSpeed 5 at 60 fps each
		// step is about 0.083, about 12 frames.
		while(lerper != 1)
		{
			lerper = Mathf.Clamp01(lerper + lightChangeSpeed * Time.deltaTime);
			pointLight.intensity = Mathf.Lerp(lightIntensMaxMin.x, lightIntensMaxMin.y, lerper);
			yield return new WaitForEndOfFrame();
		}

		particles.Clear();
		particles.Emit(Random.Range(25, 50));
		audioSource.Play();
		yield return new WaitForSeconds(lightWaitTime);

		while(lerper != 0)
		{
			lerper = Mathf.Clamp01(lerper - lightChangeSpeed * Time.deltaTime);
			pointLight.intensity = Mathf.Lerp(lightIntensMaxMin.x, lightIntensMaxMin.y, lerper);
			yield return new WaitForEndOfFrame();
		}
	}
}

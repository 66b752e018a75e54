/*
 * Plays one looping ambient clip fetched from AudioSystem by id, optionally fading it in, and
 * fades it out before destroying its game object. Both fades are per-frame coroutines changing
 * volume by 1/time per second, and starting either fade stops all running coroutines. With
 * accumulation, a countdown of accumulationTime seconds ends in a 1.5 second fade-out.
 */
using UnityEngine;
using System.Collections;

public class Ambient : MonoBehaviour {
	
	//Ссылка на listner 
	AudioSource audioSource;
	//Юрл для файла который проигрывается
	string soundID;
	//Изменяемая громкость
	float curVolume;
	//Изменяемое время проигрывания
	int accumulationTime = 5;

	void Start(){
	}
	
	public void PlaySound(string soundID, bool withAppearing, float time, bool withAccumulation){
		this.soundID = soundID;
		//Если проигрыватель ещё не получен, то берём его с игрового объекта и инициализируем
		if(audioSource==null){
			audioSource = this.GetComponent<AudioSource>();
			audioSource.loop=true;
		}
		audioSource.clip = Singleton<AudioSystem>.GetInstance().GetAudioClip(soundID);
		audioSource.Play();
		
		if(withAppearing==true){
			curVolume = 0;
			audioSource.volume = curVolume;
			
			StopAllCoroutines();
			StartCoroutine(AppearAudio(time));
		}

		if(withAccumulation==true){
			StartCoroutine("AccumulationCounting");
		}
	}
	
	//Установка длительности проигрывания адио/музыки
	public int AccumulationTime {
		set {
			this.accumulationTime = value;
		}
	}
	
	public void StopSound(bool withDamping, float time, float withVolume = 1){
		if(withDamping==false){
			audioSource.Stop();
		}else{
			curVolume = withVolume;
			
			StopAllCoroutines();
			StartCoroutine(FadeAudio(time));
		}
	}
	
	IEnumerator FadeAudio(float time){
		while(curVolume > 0){
			// With withVolume 1 and time 2, volume drops by 0.5 per second and reaches zero after
			// about 2 s, after which the whole object is destroyed.
			curVolume -= (Time.deltaTime)*(1.00f/time);
			audioSource.volume = Mathf.Clamp01(curVolume);
			yield return new WaitForEndOfFrame();
		}
		audioSource.Stop();
		Destroy(gameObject);
	}
	
	IEnumerator AppearAudio(float time){
		while(curVolume < 1){
			curVolume += (Time.deltaTime)*(1.00f/time);
			audioSource.volume = Mathf.Clamp01(curVolume);
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator AccumulationCounting(){
		while(this.accumulationTime>0){
			// The counter is used up in place, so a later accumulation run starts from what
			// remains unless AccumulationTime is set again.
			this.accumulationTime--;
			yield return new WaitForSeconds(1.0f);
		}
		this.StopSound(true, 1.5f, 1.0f);
	}
}

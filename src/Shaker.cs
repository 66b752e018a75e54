/*
 * Makes a shelter object wobble briefly each time its CommunicationResourceSender raises
 * OnShakeEvent. MyComResSender must be assigned before Init, which subscribes to the event and
 * caches the transform; OnDestroy unsubscribes. Each event restarts a single coroutine that tilts
 * the object back and forth a few times on a randomly chosen axis; a restart first puts back the
 * rotation the stopped tremor began from.
 */
using UnityEngine;
using System.Collections;

public class Shaker : MonoBehaviour {

	//Компонент косания данного объекта
	private Transform myTransform;
	private CommunicationResourceSender myComResSender;
	
	public CommunicationResourceSender MyComResSender {
		get {
			return myComResSender;
		}
		set {
			myComResSender = value;
		}
	}
	


	private Vector3 myRotation;
	//Флаг того, трясется ли (билд закончен) объект сейчас. нужно, чтоб тряска не складывалась, если таких событий
	//вдруг вызовится несколько и не расходилась с координатами
	private bool shaking = false;
	//Секунды одного шейка
	[SerializeField]
	private float oneShakeTime = 0.02f;
	//Количество шейков оного тремора
	[SerializeField]
	private int shakeCount = 2;

	//шелтер шатает палочками. Если делать линейно, то для наклона в одну сторону влево, к примеру, нужно повроти ь на ещё 2.4 градуса.
	private Vector3 moveRotationX = new Vector3(1.2f, 0, 0);
	private Vector3 moveRotationZ = new Vector3(0, 0, 1.2f);
	
	public void Init(){
		myComResSender.OnShakeEvent += LaunchShakeCoroutine;
		myTransform = gameObject.GetComponent<Transform>();
		myRotation.x = myTransform.localRotation.eulerAngles.x;
		myRotation.y = myTransform.localRotation.eulerAngles.y;
		myRotation.z = myTransform.localRotation.eulerAngles.z;
	}

	void LaunchShakeCoroutine(){
		if(shaking){
			// Stopping by name works only because the coroutine is started with the same string; a
			// new event restarts the tremor instead of running a second one alongside it.
			StopCoroutine("ShakeCoroutine");
			// the stopped tremor leaves its tilt: back to where it began
			myTransform.localRotation = Quaternion.Euler(myRotation);
			shaking = false;
		}
		StartCoroutine("ShakeCoroutine");
	}

	IEnumerator ShakeCoroutine(){
		shaking = true;
		myRotation = myTransform.localRotation.eulerAngles;
		int myShakeCount = 0;
		while(myShakeCount < shakeCount){
			// The int overload of Random.Range excludes the upper bound, so 0 and 1 pick the X or
			// Z axis equally often.
			if(Random.Range(0, 2) == 0){
				// A shake tilts 0.6 degrees, 0.6 more, then back in two steps, each step waiting
				// oneShakeTime/2; one shake lasts 2 × oneShakeTime, so the defaults give 2 × 0.04
				// s = 0.08 s.
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles+ moveRotationX/2);
				yield return new WaitForSeconds(oneShakeTime/2);
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles + moveRotationX/2);
				yield return new WaitForSeconds(oneShakeTime/2);
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles - moveRotationX/2);
				yield return new WaitForSeconds(oneShakeTime/2);
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles - moveRotationX/2);
				yield return new WaitForSeconds(oneShakeTime/2);
			}
			else{
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles+ moveRotationZ/2);
				yield return new WaitForSeconds(oneShakeTime/2);
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles + moveRotationZ/2);
				yield return new WaitForSeconds(oneShakeTime/2);
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles - moveRotationZ/2);
				yield return new WaitForSeconds(oneShakeTime/2);
				myTransform.localRotation = Quaternion.Euler(myTransform.localRotation.eulerAngles - moveRotationZ/2);
				yield return new WaitForSeconds(oneShakeTime/2);
			}
			myShakeCount++;
		}
		shaking = false;
	}
	
	void OnDestroy(){
		// Skips unsubscribing when no sender was assigned, since Init could not have subscribed
		// then.
		if(MyComResSender != null){
			myComResSender.OnShakeEvent -= LaunchShakeCoroutine;
		}
	}
}

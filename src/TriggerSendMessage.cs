/*
 * When a Player-tagged collider enters this trigger, SendMessage calls the method named
 * sendCommand on sendObject.
 */
using UnityEngine;

public class TriggerSendMessage : MonoBehaviour {

	[SerializeField]
	private string sendCommand;
	[SerializeField]
	private GameObject sendObject;
	
	void OnTriggerEnter(Collider collider)
	{
		if(collider.CompareTag("Player")){
			sendObject.SendMessage(sendCommand);
		}
	}
}

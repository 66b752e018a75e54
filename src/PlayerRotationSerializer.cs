using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Online: the local player sends its rotation when it has turned, at most every sendInterval seconds;
/// the other peers' copies of that player turn towards the last rotation received.
/// </summary>
public class PlayerRotationSerializer : NetworkBehaviour
{
	[SerializeField]
	private float sendInterval = 0.1f;
	[SerializeField]
	private float lerpRate = 15f;

	private Quaternion syncRotation;
	private Quaternion lastSent;
	private float nextSendTime;

	void Start()
	{
		syncRotation = transform.rotation;
		lastSent = transform.rotation;
	}

	void Update()
	{
		if (isLocalPlayer)
		{
			if (Time.time >= nextSendTime && transform.rotation != lastSent)
			{
				nextSendTime = Time.time + sendInterval;
				lastSent = transform.rotation;
				Cmd_SendRotation(lastSent);
			}
		}
		else
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, syncRotation, Time.deltaTime * lerpRate);
		}
	}

	[Command]
	public void Cmd_SendRotation(Quaternion rotation)
	{
		Rpc_SetRotation(rotation);
	}

	[ClientRpc]
	public void Rpc_SetRotation(Quaternion rotation)
	{
		if (!isLocalPlayer)
			syncRotation = rotation;
	}
}

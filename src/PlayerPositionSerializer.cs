using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Online: the local player sends its position when it has moved, at most every sendInterval seconds;
/// the other peers' copies of that player glide to the last position received.
/// </summary>
public class PlayerPositionSerializer : NetworkBehaviour
{
	[SerializeField]
	private float sendInterval = 0.1f;
	[SerializeField]
	private float minDistance = 0.05f;
	[SerializeField]
	private float lerpRate = 15f;

	private Vector3 syncPosition;
	private Vector3 lastSent;
	private float nextSendTime;

	void Start()
	{
		syncPosition = transform.position;
		lastSent = transform.position;
	}

	void Update()
	{
		if (isLocalPlayer)
		{
			if (Time.time >= nextSendTime && (transform.position - lastSent).magnitude > minDistance)
			{
				nextSendTime = Time.time + sendInterval;
				lastSent = transform.position;
				Cmd_SendPosition(lastSent);
			}
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, syncPosition, Time.deltaTime * lerpRate);
		}
	}

	[Command]
	public void Cmd_SendPosition(Vector3 position)
	{
		Rpc_SetPosition(position);
	}

	[ClientRpc]
	public void Rpc_SetPosition(Vector3 position)
	{
		if (!isLocalPlayer)
			syncPosition = position;
	}
}

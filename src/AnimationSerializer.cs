using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Online: sends the local player's Animator parameters (already set on its own Animator by ControlController)
/// to the other peers, whose copy of this player sets them on its Animator. Stripped in single player.
/// </summary>
public class AnimationSerializer : NetworkBehaviour
{
	private Animator animator;

	void Awake()
	{
		animator = GetComponentInChildren<Animator>();
	}

	public void SetTrigger(string trigger)
	{
		if (isLocalPlayer)
			Cmd_SetTrigger(trigger);
	}

	public void ResetTrigger(string trigger)
	{
		if (isLocalPlayer)
			Cmd_ResetTrigger(trigger);
	}

	public void SetBool(string param, bool value)
	{
		if (isLocalPlayer)
			Cmd_SetBool(param, value);
	}

	public void SetFloat(string param, float value)
	{
		if (isLocalPlayer)
			Cmd_SetFloat(param, value);
	}

	[Command]
	public void Cmd_SetTrigger(string trigger)
	{
		Rpc_SetTrigger(trigger);
	}

	[Command]
	public void Cmd_ResetTrigger(string trigger)
	{
		Rpc_ResetTrigger(trigger);
	}

	[Command]
	public void Cmd_SetBool(string param, bool value)
	{
		Rpc_SetBool(param, value);
	}

	[Command]
	public void Cmd_SetFloat(string param, float value)
	{
		Rpc_SetFloat(param, value);
	}

	[ClientRpc]
	public void Rpc_SetTrigger(string trigger)
	{
		if (!isLocalPlayer)
			animator.SetTrigger(trigger);
	}

	[ClientRpc]
	public void Rpc_ResetTrigger(string trigger)
	{
		if (!isLocalPlayer)
			animator.ResetTrigger(trigger);
	}

	[ClientRpc]
	public void Rpc_SetBool(string param, bool value)
	{
		if (!isLocalPlayer)
			animator.SetBool(param, value);
	}

	[ClientRpc]
	public void Rpc_SetFloat(string param, float value)
	{
		if (!isLocalPlayer)
			animator.SetFloat(param, value);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the player's animated model (the Animator's object): holds the tags the player's attacks hit, handed to the
/// AttackSenders of the hands and weapon, and the methods the animation events call, passed on to the player's
/// ControlController, AttackSenders and the camera.
/// </summary>
public class AnimationHealper : MonoBehaviour
{
	public List<string> HitableTags = new List<string>();

	private ControlController controlController;
	private AttackSender[] attackSenders;

	private ControlController Control
	{
		get
		{
			if (controlController == null)
				controlController = GetComponentInParent<ControlController>();
			return controlController;
		}
	}

	void Start()
	{
		PrepareSenders(false);
	}

	/// <summary>End of the stand-up: the player may move and the camera follows.</summary>
	public void OnStanded()
	{
		Control.standed = true;
		CameraMovement.Instance.Standed();
	}

	/// <summary>The swing reaches its hitting part: the weapon now held, or the bare hand when none is, hits what it touches.</summary>
	public void OnHitStart()
	{
		PrepareSenders(true);
	}

	public void OnHitEnd()
	{
		foreach (AttackSender sender in attackSenders)
			sender.SetColliderActive(false);
	}

	public void OnEndOfAttackState()
	{
		Control.EndOfAttackState();
	}

	public void OnThrowWithForce()
	{
		Control.ThrowWithForce();
	}

	public void OnCreatureAttackEnd()
	{
		Control.CreatureAttackEnd();
	}

	public void OnDodgeStart()
	{
		Control.SetDodgeEnable(true);
	}

	public void OnDodgeEnd()
	{
		Control.SetDodgeEnable(false);
	}

	private void PrepareSenders(bool active)
	{
		attackSenders = Control.GetComponentsInChildren<AttackSender>(true);
		foreach (AttackSender sender in attackSenders)
		{
			sender.attackableTags = HitableTags;
			sender.SetLogic(Control.actorLogic);
			// the bare hand is the model's own child; a held weapon's sender lies deeper and hits in its place
			sender.SetColliderActive(active && (attackSenders.Length == 1 || sender.transform.parent != transform));
		}
	}
}

/*
 * Switches a character between animation-driven control and a physics ragdoll. Awake freezes the
 * root and each child joint's body and collider, and hands every joint to a CharacterJointDisabler
 * kept in a list. ActivateRagdoll walks that list to release them, so it relies on an earlier
 * disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollEnabler : MonoBehaviour
{
    [SerializeField]
    Animator m_Animator;
    public Animator animator
    {
        get
        {
            return m_Animator;
        }
    }

    [SerializeField]
    CharacterController m_CharacterController;
    public CharacterController characterController
    {
        get
        {
            return m_CharacterController;
        }
    }

    [SerializeField]
    Rigidbody m_Rigidbody;
    public Rigidbody myRigidBody
    {
        get
        {
            return m_Rigidbody;
        }
    }

    List<CharacterJointDisabler> _jointDisablers;

	/// <summary>
	/// True while in ragdoll mode; starting true lets the first DisableRagdoll call pass its guard.
	/// </summary>
	private bool isEnabled = true;

    void Awake()
    {
        DisableRagdoll();
    }
	
    public void DisableRagdoll()
    {
		if (isEnabled)
		{
			// The flag is assigned before it flips, so the controller and animator are switched on
			// here while it still reads true.
			if(characterController)
			{
				characterController.enabled = isEnabled;
			}
			if(animator)
			{
				animator.enabled = isEnabled;
			}
			isEnabled = false;
			
			// Also includes a joint on this object itself; each joint object needs a Collider and
			// Rigidbody.
			CharacterJoint[] characterJoints = transform.GetComponentsInChildren<CharacterJoint>();
			
			GetComponent<Collider>().enabled = false;
			
			myRigidBody.isKinematic = true;
	
			_jointDisablers = new List<CharacterJointDisabler>();
	
			for (int i = 0; i < characterJoints.Length; i++)
			{
				characterJoints[i].GetComponent<Collider>().enabled = false;
				characterJoints[i].GetComponent<Rigidbody>().isKinematic = true;
	
				CharacterJointDisabler disabler = characterJoints[i].gameObject.AddComponent<CharacterJointDisabler>();
				disabler.CopyValuesAndDestroyJoint(characterJoints[i]);
				_jointDisablers.Add(disabler);
			}
		}
    }

	[ContextMenu("ActivateRagdoll")]
	public void ActivateRagdoll()
	{
		if (!isEnabled)
		{
			// Here the flag is still false, so control and animation are switched off before
			// physics takes over.
			if(characterController)
			{
				characterController.enabled = isEnabled;
			}
			if(animator)
			{
				animator.enabled = isEnabled;
			}
			isEnabled = true;
			myRigidBody.constraints = RigidbodyConstraints.None;
			myRigidBody.isKinematic = false;
			GetComponent<Collider>().enabled = true;

			for (int i = 0; i < _jointDisablers.Count; i++)
			{
				_jointDisablers[i].GetComponent<Collider>().enabled = true;
				_jointDisablers[i].GetComponent<Rigidbody>().isKinematic = false;
				_jointDisablers[i].CreateJointAndDestoryThis();
			}
			
		}
	}
}

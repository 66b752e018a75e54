/*
 * Copies each listed setting of a CharacterJoint into fields and destroys the joint; the reverse
 * call adds a new joint, writes the fields back and removes this component. The two calls must run
 * in that order on the same object, because the restore writes whatever the fields hold, which are
 * the default values if no copy ran.
 */
using UnityEngine;

/// <summary>
/// Stands in for a ragdoll bone's CharacterJoint while the ragdoll is off: keeps the joint's settings,
/// removes the joint, and later rebuilds it with the same settings and removes itself.
/// </summary>
public class CharacterJointDisabler : MonoBehaviour
{
	private Rigidbody m_ConnectedBody;
	private Vector3 m_Anchor;
	private Vector3 m_ConnectedAnchor;
	private bool m_AutoConfigureConnectedAnchor;
	private Vector3 m_Axis;
	private Vector3 m_SwingAxis;
	private SoftJointLimit m_LowTwistLimit;
	private SoftJointLimit m_HighTwistLimit;
	private SoftJointLimit m_Swing1Limit;
	private SoftJointLimit m_Swing2Limit;
	private bool m_EnableProjection;
	private float m_BreakForce;
	private float m_BreakTorque;

	public void CopyValuesAndDestroyJoint(CharacterJoint joint)
	{
		m_ConnectedBody = joint.connectedBody;
		m_Anchor = joint.anchor;
		m_ConnectedAnchor = joint.connectedAnchor;
		m_AutoConfigureConnectedAnchor = joint.autoConfigureConnectedAnchor;
		m_Axis = joint.axis;
		m_SwingAxis = joint.swingAxis;
		m_LowTwistLimit = joint.lowTwistLimit;
		m_HighTwistLimit = joint.highTwistLimit;
		m_Swing1Limit = joint.swing1Limit;
		m_Swing2Limit = joint.swing2Limit;
		m_EnableProjection = joint.enableProjection;
		m_BreakForce = joint.breakForce;
		m_BreakTorque = joint.breakTorque;
		// All the settings are read before the joint is destroyed, since they cannot be read
		// afterward.
		Destroy(joint);
	}

	public void CreateJointAndDestoryThis()
	{
		CharacterJoint joint = gameObject.AddComponent<CharacterJoint>();
		joint.connectedBody = m_ConnectedBody;
		joint.anchor = m_Anchor;
		// The auto-configure flag is set before connectedAnchor, so the saved anchor is the last
		// value assigned.
		joint.autoConfigureConnectedAnchor = m_AutoConfigureConnectedAnchor;
		joint.connectedAnchor = m_ConnectedAnchor;
		joint.axis = m_Axis;
		joint.swingAxis = m_SwingAxis;
		joint.lowTwistLimit = m_LowTwistLimit;
		joint.highTwistLimit = m_HighTwistLimit;
		joint.swing1Limit = m_Swing1Limit;
		joint.swing2Limit = m_Swing2Limit;
		joint.enableProjection = m_EnableProjection;
		joint.breakForce = m_BreakForce;
		joint.breakTorque = m_BreakTorque;
		// After this call the object holds the rebuilt joint and no disabler, so disabling it
		// again needs a fresh CharacterJointDisabler.
		Destroy(this);
	}
}

/*
 * A door that swings its pivot between 0 and 90 degrees when used. Each frame it also checks
 * whether the player is inside the entry or exit collider bounds, to show or hide its house stage
 * and add or remove the house's effects. The lock starts as true and Start clears it when the
 * house has no key id. HouseObject sets the lock and the rotation when restoring saved data.
 */
using UnityEngine;

namespace House
{
	public class Door: Usable
	{
		public bool isLocked {
			get {
				return m_IsLocked;
			}
			set {
				m_IsLocked = value;
			}
		}

		/// <summary>
		/// Open means the target is 90, so a door in mid-swing counts by where it is heading.
		/// </summary>
		public bool isOpened => m_TargetAngle == 90;


		[SerializeField]
		private Transform m_DoorPivot;
		[SerializeField]
		private Collider m_EntryCollider,m_ExitCollider;
		[SerializeField]
		private HouseStage viewStage;

		private Transform m_PlayerTransform;

		private bool m_PlayerEntry,m_IsDoorAnim,m_IsLocked = true;

		private float m_TargetAngle;

		private MainSound mSound;

		private void Start()
		{
			m_PlayerTransform = GUICanvasSoul.Instance.PlayerObject.GetComponent<Transform>();
			this.mSound = this.gameObject.AddComponent<MainSound>();
			mSound.Init("Door");
			
			if (this.viewStage.house.KeyId == null || this.viewStage.house.KeyId == string.Empty) {
				this.m_IsLocked = false;
			}
		}

		public void Switch()
		{
			// The sound plays even when a swing is already running and the call is ignored.
			this.mSound.PlaySound("DoorOpen");
			
			if (m_IsDoorAnim) {
				return;
			}
			m_IsDoorAnim = true;
			// A target of 0, or any other value, goes to 90; a target of 90 goes back to 0.
			m_TargetAngle = m_TargetAngle != 90 ? 90 : 0;
		}

		private void Update()
		{
			// m_PlayerEntry makes each transition fire once. Entering needs the entry bounds while
			// not yet entered; leaving needs the exit bounds while entered.
			if (m_EntryCollider.bounds.Contains(m_PlayerTransform.position) && !m_PlayerEntry) {
				m_PlayerEntry = true;
				//view house
				viewStage.SetView(true);
				viewStage.house.PlayerEntered(true);
			}
			if (m_ExitCollider.bounds.Contains(m_PlayerTransform.position) && m_PlayerEntry) {
				m_PlayerEntry = false;
				//unview house
				viewStage.SetView(false);
				viewStage.house.PlayerEntered(false);
			}
			if (m_IsDoorAnim) {
				DoorAnimate();
			}
		}

		private void DoorAnimate()
		{
			var angles = m_DoorPivot.localRotation.eulerAngles;
			// The door turns at 200 degrees per second and snaps once it is within 1 degree. At 60
			// fps that is about 3.3 degrees a frame, so 0 to 90 takes about 27 frames.
			if (Mathf.Abs(angles.y - m_TargetAngle) > 1f) {
				angles.y = Mathf.MoveTowards(angles.y, m_TargetAngle, Time.deltaTime * 200f);
			} else {
				m_IsDoorAnim = false;
				angles.y = m_TargetAngle;
			}

			m_DoorPivot.localRotation = Quaternion.Euler(angles.x, angles.y, angles.z);
		}

		public void SetDoorRotation(float yAngle)
		{
			var angles = m_DoorPivot.localRotation.eulerAngles;
			// The target is set too, so isOpened and the next Switch see the restored angle.
			angles.y = m_TargetAngle = yAngle;
			m_DoorPivot.localRotation = Quaternion.Euler(angles.x, angles.y, angles.z);
		}

		public override bool UseDirectly(MainLogic sender)
		{
			Switch();
			return base.UseDirectly(sender);
		}
	}
}

/*
 * A pooled house. On Start it fetches its parameters by m_HouseId from HouseSystem and initializes
 * each scene stage whose id matches a parsed stage, passing itself as owner. Door calls
 * PlayerEntered to add or remove the house's effects on the player, and a Player entering its
 * trigger starts a random quest. SetData and GetData store the door lock, the door open state and
 * each stage's viewed flag as lowercase "true"/"false" strings.
 */
using System.Collections.Generic;
using UnityEngine;
using Bson;

namespace House
{
	public class HouseObject: UnityPoolObject
	{
		private HouseSystem.HouseParameter parameterHouse;
		private PlayerStats playerStats;

		public Transform PlayerTransform { get; private set; }

		public string KeyId { get; private set; }
		
		[SerializeField]
		private int m_HouseId;
		[SerializeField]
		private List<HouseStage> stages = new List<HouseStage>();
		[SerializeField]
		private Door m_Door;

		private void Start()
		{
			parameterHouse = HouseSystem.GetInstance().GetHouseParameters(m_HouseId);
			PlayerTransform = GUICanvasSoul.Instance.PlayerObject.transform;
			playerStats = GUICanvasSoul.Instance.GUICanvasPlayerStats;
			KeyId = parameterHouse.KeyId;
			
			// A stage with no matching parsed id is never initialized and gets no items.
			foreach (var stage in stages) {
				foreach (var stageParams in parameterHouse.Stages) {
					if (stage.Id == stageParams.Id) {
						stage.Init(house:this, holder:transform, stageParams: stageParams);
					}
				}
			}
		}
		
		public void PlayerEntered(bool state)
		{
			if (state) {
				// Fresh effect instances are created on entry; on exit they are removed by the
				// same ids.
				foreach (var effect in parameterHouse.EffectsId) {
					Effect myEffect = EffectsSystem.GetInstance().CreateEffect(effect);
					playerStats.effectsController.AddEffect(gameObject, myEffect);
				}
			} else {
				foreach (var effect in parameterHouse.EffectsId) {
					playerStats.effectsController.RemoveEffect(effect);
				}
			}
		}
		
		public void ViewStage(int theId)
		{
			foreach (var stage in stages) {
				// Shows the matching stage as viewed and clears every other stage.
				stage.SetView(stage.Id == theId);
			}
		}

		public void ViewAllStages()
		{
			foreach (var stage in stages) {
				stage.SetView(state: true);
			}
		}

		private void OnTriggerEnter(Collider collider)
		{
			if (collider.CompareTag("Player")) {
				// The int max of Random.Range is exclusive, so any index is in range. The house
				// XML needs a quests node with at least one quest for this to work.
				var quest = parameterHouse.Quests[Random.Range(0, parameterHouse.Quests.Length)];
				QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Start, quest.Id);
			}
		}

		public override void SetData (BSONObject p_NewData)
		{
			base.SetData(p_NewData);
			// Door and stage state are restored only when is_locked is present. is_opened and
			// every stage key are then expected too, because GetData writes them all together.
			if (p_NewData.ContainsKey("is_locked")) {
				m_Door.isLocked = p_NewData["is_locked"].stringValue == "true";
				var opened = p_NewData["is_opened"].stringValue == "true";
				// A saved closed door keeps its current rotation.
				if (opened) {
					m_Door.SetDoorRotation(90);
				}
				foreach (var stage in stages) {
					var stageViewed = p_NewData[$"stage_{stage.Id}"].stringValue == "true";
					stage.SetView(stageViewed);
				}
			}
		}
		
		public override BSONObject GetData ()
		{
			BSONObject data = base.GetData ();
			// bool.ToString gives "True"/"False"; ToLower makes it match the "true" comparisons in
			// SetData.
			data["is_locked"] = m_Door.isLocked.ToString().ToLower();
			data["is_opened"] = m_Door.isOpened.ToString().ToLower();
			foreach (var stage in stages) {
				data[$"stage_{stage.Id}"] = stage.isViewed.ToString().ToLower();
			}
			return data;
		}
	}
}

/*
 * One section of a house. Every frame it fades its own materials and its wall materials toward
 * target alphas, and it spawns random items when initialized. Awake collects the materials, and
 * HouseObject calls Init to reparent the stage and create items. SetView, called by the door, the
 * house and save restore, sends both targets to 0 for true and 1 for false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace House
{
	public class HouseStage: MonoBehaviour
	{
		public int Id
		{
			get { return id; }
		}
		
		public bool isViewed { get; private set; }
		
		[SerializeField]
		private int id;
		[SerializeField]
		private Renderer[] alphaRenderers;
		[SerializeField]
		private Renderer[] wallsRenderer;
		[SerializeField]
		private QuestUsable m_QuestUsable;
		
		private Transform myTran;
		private Transform itemsHolder;
		private float targetAlpha = 1.0f;
		private float targetAlphaWall = 1.0f;
		
		private List<GameObject> items = new List<GameObject>();
		private List<Material> houseMaterials = new List<Material>();
		private List<Material> wallMaterials = new List<Material>();
		public HouseObject house;

		private void Awake()
		{
			if (alphaRenderers.Length > 0) {
				foreach (var alphaRenderer in alphaRenderers) {
					// Renderer.materials returns per-renderer instances, so the fading does not
					// change the shared material assets.
					foreach (var mat in alphaRenderer.materials) {
						houseMaterials.Add(mat);
					}
				}
			}

			if (wallsRenderer.Length > 0) {
				foreach (var renderer in wallsRenderer) {
					foreach (var mat in renderer.materials) {
						wallMaterials.Add(mat);
					}
				}
			}
		}

		public void Init(HouseSystem.HouseStageParam stageParams, Transform holder, HouseObject house)
		{
			this.house = house;
			myTran = transform;
			// The stage is reparented under the house transform.
			myTran.parent = holder;
			CreateStageItems(stageParams.Items);
		}

		public void CreateStageItems(List<HouseSystem.HouseItem> itemsParams)
		{
			// Each call adds a new ItemsHolder at the stage origin, so repeated calls add more
			// holders.
			itemsHolder = new GameObject("ItemsHolder").transform;
			itemsHolder.parent = myTran;
			itemsHolder.localPosition = Vector3.zero;
			foreach (var itemsParameter in itemsParams) {
				CreateItem(itemSettings: itemsParameter, itemHolder: itemsHolder);
			}
		}

		private void CreateItem(HouseSystem.HouseItem itemSettings, Transform itemHolder)
		{
			// Chance is a percentage. Random.Range(0,100) yields 0 to 99, so 30 spawns in 30 of
			// 100 cases, 0 never spawns, and 100 or more always does.
			if (Random.Range(0, 100) < itemSettings.Chance) {
				
				var item = ItemSystem.GetInstance().CreateObject(itemSettings.Id);
				
				GameObject itemInstance = Instantiate(Resources.Load(item.PrefabPath)) as GameObject;
				
				itemInstance.transform.parent = itemHolder;
				// The position from the XML is relative to the holder, which sits at the stage
				// origin.
				itemInstance.transform.localPosition = itemSettings.Position;
				items.Add(itemInstance);
			}
		}

		public void SetView(bool state)
		{
			targetAlpha = state ? 0.0f : 1.0f;
			targetAlphaWall = state ? 0.0f : 1.0f;
			isViewed = state;
			if (m_QuestUsable != null) {
				// The quest popup is active only while the stage is viewed.
				m_QuestUsable.isPopWindowActive = state;
			}
		}

		public void SetTransparentWalls(bool state)
		{
			// Walls go half transparent; a later SetView overwrites this target, and isViewed is
			// left unchanged.
			targetAlphaWall = state ? 0.5f : 1.0f;
		}

		private void Update()
		{
			foreach (var mat in houseMaterials) {
				if (mat.HasProperty("_Color")) {
					Color curColor = mat.color;
					// Alpha moves 2 units per second, so a full 1-to-0 fade takes half a second at
					// any frame rate. Materials without _Color are skipped.
					curColor.a = Mathf.MoveTowards(curColor.a, targetAlpha, Time.deltaTime*2.0f);
					mat.color = curColor;
				}
			}
			foreach (var mat in wallMaterials) {
				if (mat.HasProperty("_Color")) {
					Color curColor = mat.color;
					curColor.a = Mathf.MoveTowards(curColor.a, targetAlphaWall, Time.deltaTime * 2.0f);
					mat.color = curColor;
				}
			}
		}
	}
}

/*
 * Window for a placed shelter or workshop building. SetModule picks the module from a string. Init
 * then registers the window with GUICanvasSoul, chooses that module's panel, derives the module
 * level from the player's achieved level skills and renders it. Init must run before anything that
 * uses canvassoul, OnDestroy included. Upgrades come from ShelterUpgradeButton into
 * ShelterAddSkill, which takes the cost, adds the skill, upgrades the building and re-renders. The
 * pack button folds the building into a dropped item, locally or through the drop event in
 * multiplayer, then removes the building and the window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShelterWindow : MonoBehaviour, ButtonExtended.IButtonListener
{
    #region Declares
    public enum Module
    {
        Shelter,    //= 0
        Workshop    //=1
    }

    /// <summary>
    /// Raised with the shelter's inventory slot count each time CheckForLevelAndSkill recomputes
    /// it.
    /// </summary>
    public delegate void SlotCountRefresh(int _count);
    public event SlotCountRefresh slotCountRefreshEvent;
    #endregion
    #region Public
    public string myID;
    [SerializeField]
    private Text moduleName;
    public Module currentModule;

    public ShelterModule[] shelterModules;
    public ShelterModule myShelterModule;

    public PlayerStats playerStats;
    public SkillController skillController;

    public int moduleLevel;
    public string currentLevelSkill;

    public List<CanvasGroup> myCanvasGroups;

    public ShelterInventoryUI shelterInventoryUI;

    [SerializeField]
    private int inventorySlotCount;
    /// <summary>
    /// Set from the shelter level in CheckForLevelAndSkill.
    /// </summary>
    public int InventorySlotCount { get { return inventorySlotCount; } set { inventorySlotCount = value; } }
    private GUICanvasSoul canvassoul;
    #endregion

    #region buttonvars
    [SerializeField]
    private ButtonExtended.SimpleButton packShelterBtn;
    #endregion

    #region Private
    /// <summary>
    /// Kept as passed to SetModule and used as the key into BuildedBuilds when folding.
    /// </summary>
    private string module;  
    #endregion
    #region Interface Methods
    public void OnClickButton(int theId)
    {
        // Only the pack button's id 0 is handled; other ids do nothing.
        if (theId == 0)
        {
            // ПАКАУЕМ ТИТЯ!
            FoldBuilding();
        }
    }
    #endregion
    #region Public Methods
    public void SetModule(string _module)
    {
        module = _module;
        // Strings other than these two leave currentModule unchanged; the workshop gets no
        // inventory panel, so that panel is hidden.
        switch (module)
        {
            case "shelter":
                currentModule = Module.Shelter;
                break;
            case "workshop":
                currentModule = Module.Workshop;
                shelterInventoryUI.gameObject.SetActive(false);
                break;
        }
    }

    private void FoldBuilding()
    {
        canvassoul.GUICanvasMainLogic.ShelterAppear("typeSomething", false);
        canvassoul.shelterOpen = false;
        canvassoul.CloseWindow(myID);


        BuildConstruct canvassoulBuildConstruct = canvassoul.PlayerObject.GetComponent<BuildConstruct>();
        // The build record is read here, before RemoveBuild at the end, because its position,
        // level and inventory feed the drop.
        BuildObject myBuild = canvassoulBuildConstruct.BuildedBuilds[module];
        GameObject throwItemObj = Resources.Load<GameObject>("Prefabs/Items/ThrowItem");
        // The dropped item appears 2 units above the building, with the building's rotation.
        ThrowItemController throwItemController = Instantiate(throwItemObj, 
            myBuild.transform.position + new Vector3(0, 2f, 0), myBuild.transform.rotation).GetComponent<ThrowItemController>();

        // Without a multiplayer window the item is built locally, and its additionInfo carries the
        // level and, for the shelter only, the stored inventory as BSON.
        if (!MultiplayerWindow.instance)
        {
            ItemObject obj = Singleton<ItemSystem>.GetInstance().CreateObject("Item:" + myBuild.BuildID);
            obj.additionInfo["BuildLevel"] = myBuild.BuildLevel;
            if (module == "shelter")
            {
                obj.additionInfo["Inventory"] = myBuild.logic.Inventory.GetBsonData();
            }
            throwItemController.SetItem(obj, Vector3.zero);
            throwItemController.SetForceCoeff(0f);
            throwItemController.GenerateMessage(myBuild.GetComponent<BuildLogic>(), false);
        }
        else
        {
            // In multiplayer the drop is instead described to the player logic, with the level as
            // a string and the instance id of the throw item spawned above.
            MainLogic.DropProperties dropProp = new MainLogic.DropProperties();
            dropProp.AdditionalInfo = canvassoulBuildConstruct.BuildedBuilds[module].BuildLevel.ToString();
            dropProp.ForceCoeff = 2000f;
            dropProp.ForceVector = Vector3.zero;
            dropProp.InstanceID = throwItemController.gameObject.GetInstanceID();
            dropProp.InstantiatePosition = myBuild.transform.position + new Vector3(0, 2f, 0);
            dropProp.ItemCount = 1;
            dropProp.ItemID = myBuild.BuildID;
            dropProp.LookAtVector = transform.forward;
            dropProp.WithForce = false;

            canvassoul.GUICanvasPlayerLogic.CallDropEvent(dropProp);
        }

		canvassoulBuildConstruct.RemoveBuild(module);

		Destroy(gameObject);
    }
    #endregion

    #region Mono Methods

    void Awake()
    {
        // Set in Awake so the button reports to this window before any click.
        packShelterBtn.listener = this;
    }

    void Start() 
    {

    }

    public void Init()
    {
        canvassoul = GUICanvasSoul.Instance;

        // Removed again in OnDestroy; C# delegate removal matches by target and method, so a new
        // delegate instance removes this one.
        canvassoul.closeWindowEvent += new GUICanvasSoul.CloseWindowMessage(CloseWindow);
        canvassoul.shelterOpen = true;
        canvassoul.GUICanvasShelterWindow = this;

        playerStats = canvassoul.GUICanvasPlayerStats;
        skillController = Singleton<SkillController>.GetInstance();

        switch (currentModule)
        {
            case Module.Shelter:
                // Index 0 holds the shelter panel and index 1 the workshop panel, following the
                // enum order.
                myShelterModule = shelterModules[0];
                myShelterModule.moduleName.text = LocalizationSystem.GetInstance().GetText("Module:shelter").ToUpper();
                break;
            case Module.Workshop:
                myShelterModule = shelterModules[1];
                myShelterModule.moduleName.text = LocalizationSystem.GetInstance().GetText("Module:workshop").ToUpper();
                break;
        }
        myShelterModule.gameObject.SetActive(true);
        myShelterModule.mySkillTree.SetActive(true);

        // Must run before Render, which indexes sprites by the level computed here.
        CheckForLevelAndSkill();

        myShelterModule.Render(moduleLevel, currentLevelSkill);
        shelterInventoryUI.Init();
    }

    public void ShelterAddSkill(SkillInfo _skill, bool _isButton)
    {
        foreach (KeyValuePair<ResourceTypes, int> _pair in _skill.ReqResources)
        {
			// Zero costs are skipped; the amounts are removed without a count check here, and the
			// button only presses while ShelterModule found enough resources.
			if (_pair.Value > 0)
				playerStats.mainLogic.Inventory.RemoveItem("Item:" + _pair.Key.ToString(), _pair.Value, false);
        }
        
        playerStats.AddSkill(_skill.id);
        // Only button upgrades raise the building's level, and only when the skill id starts with
        // the current module's name and an upgrade was on offer.
        if (_isButton)
        {
            BuildConstruct canvassoulBuildConstruct = canvassoul.PlayerObject.GetComponent<BuildConstruct>();
            switch (currentModule)
            {
                case Module.Shelter:
                    if (_skill.id.StartsWith("shelter") && myShelterModule.upgradeAvailable)
                    {
                        canvassoulBuildConstruct.BuildedBuilds["shelter"].UpgradeBuilding();
                        // Cleared so the next Render hides the button until UpgradeAvailable
                        // offers another upgrade.
                        myShelterModule.upgradeAvailable = false;
                        CheckForLevelAndSkill();
                    }
                    break;
                case Module.Workshop:
                    if (_skill.id.StartsWith("workshop") && myShelterModule.upgradeAvailable)
                    {
                        canvassoulBuildConstruct.BuildedBuilds["workshop"].UpgradeBuilding();
                        myShelterModule.upgradeAvailable = false;
                        CheckForLevelAndSkill();
                    }
                    break;
            }
        }
        myShelterModule.Render(moduleLevel, currentLevelSkill);
    }

    public void CheckForLevelAndSkill()
    {
        // The level is the count of achieved level skills, so it starts from zero on each call.
        moduleLevel = 0;
        switch (currentModule)
        {
            case Module.Shelter:
                foreach (KeyValuePair<string, SkillInfo> _pair in playerStats.AchievedSkills)
                {
                    if (_pair.Key.StartsWith("shelterLevel"))
                    {
                        moduleLevel++;
                        // Ends as the last matching key in the enumeration order of
                        // AchievedSkills.
                        currentLevelSkill = _pair.Key;
                        if (moduleLevel < 5)
                        {
                            // Slots grow by two per level after the first: levels 1 to 4 give 0,
                            // 2, 4 and 6, so three shelterLevel skills give (3 - 1) * 2 = 4.
                            InventorySlotCount = (moduleLevel - 1) * 2;
                        }
                        else
                        {
                            InventorySlotCount = 6;            //if max level than 3 row
                        }
                        BuildConstruct buildCont = GUICanvasSoul.Instance.GUICanvasPlayerLogic.GetComponent<BuildConstruct>();
                        // Written and broadcast once per matching skill, so with three level
                        // skills the event fires with 0, then 2, then 4.
                        buildCont.BuildedBuilds["shelter"].GetComponent<ShelterInventory>().slotCount = InventorySlotCount;
                        if (slotCountRefreshEvent != null) slotCountRefreshEvent(InventorySlotCount);
                    }
                }
                break;
            case Module.Workshop:            
                foreach (KeyValuePair<string, SkillInfo> _pair in playerStats.AchievedSkills)
                {
                    if (_pair.Key.StartsWith("workshopLevel"))
                    {
                        moduleLevel++;
                        currentLevelSkill = _pair.Key;
                    }
                }                
                break;
        }
    }

    public void CloseWindow(string _id)
    {
        // Only a call carrying this window's id closes it.
        if (_id == myID)
        {
            canvassoul.GUICanvasMainLogic.ShelterAppear("typeSomething", false);
            canvassoul.shelterOpen = false;
            canvassoul.CloseWindow(myID);
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Relies on canvassoul having been set by Init.
        canvassoul.closeWindowEvent -= new GUICanvasSoul.CloseWindowMessage(CloseWindow);
    }

    #endregion

}

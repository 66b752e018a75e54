/*
 * Shows one building module's panel. Render sets the level sprites from a one-based level, shows
 * either the module name or the upgrade button according to upgradeAvailable, and rebuilds the
 * skill tree. UpgradeAvailable flags an offered upgrade, binds it to the button, and greys or
 * lights the button according to whether the player's inventory covers its cost. ShelterWindow
 * calls both and clears upgradeAvailable after an upgrade, so the next Render hides the button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShelterModule : MonoBehaviour 
{
    #region Public
    public ShelterWindow shelterWindow;

    public GameObject levelObject;
    public GameObject upgradeButton;
    public GameObject mySkillTree;

    public Image moduleImage;
    public Image levelImage;
    public Text moduleName;
    public Text upgradeText;

    public int moduleLevel;

    public Sprite[] moduleLevels;
    public Sprite[] moduleIcons;

    public bool upgradeAvailable;

    public string myLevelSkill;
    #endregion
    #region Private
    private SkillInfo upgradeInfo;
    #endregion

    #region MonoMethods
    

    #endregion

    #region Public Methods
    public void Render(int _moduleLevel, string _currentSkill)
    {
        moduleLevel = _moduleLevel;
        // Levels are one-based: level 2 reads index 1 of each sprite array, so moduleLevel must
        // lie between 1 and the array length.
        levelImage.sprite = moduleLevels[moduleLevel - 1];
        moduleImage.sprite = moduleIcons[moduleLevel - 1];
        myLevelSkill = _currentSkill;

        if (!upgradeAvailable)
        {
            upgradeButton.SetActive(false);          
            moduleName.enabled = true;
        }

        mySkillTree.GetComponent<SkillTreeBuilder>().BuildTree();
    }

    public void UpgradeAvailable(SkillInfo _info)
    {
        // Rebinds only on the first offer or when a different SkillInfo comes in, so repeated
        // calls for the same upgrade skip the relabelling.
        if (!upgradeAvailable || upgradeInfo != _info)
        {
            moduleName.enabled = false;
            upgradeButton.SetActive(true);
            upgradeInfo = _info;                    
            upgradeButton.GetComponent<ShelterUpgradeButton>().myUpgrade = upgradeInfo;
            upgradeButton.GetComponent<ShelterUpgradeButton>().myText.text = LocalizationSystem.GetInstance().GetText("Module:module_upgrade").ToUpper();
        }
        upgradeAvailable = true;
        bool isEnough = true;
        foreach(KeyValuePair<ResourceTypes, int> _pair in _info.ReqResources)
        {
            // Each required resource is looked up as "Item:" plus the enum name; a single
            // shortfall marks the cost as unmet.
            if (_pair.Value > shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:" + _pair.Key.ToString()))
            {
                isEnough = false;
            }
        }
        
        if (isEnough)
        {
            // EnoughRes runs only on the change from inactive to active, so repeated calls do not
            // overwrite the colours set by hovering.
            if (!upgradeButton.GetComponent<ShelterUpgradeButton>().active)
            {
                upgradeButton.GetComponent<ShelterUpgradeButton>().EnoughRes();
            }
            upgradeButton.GetComponent<ShelterUpgradeButton>().active = true;
        }
        else
        {
            upgradeButton.GetComponent<ShelterUpgradeButton>().active = false;
            upgradeButton.GetComponent<ShelterUpgradeButton>().NotEnoughRes();
        }


    }
    #endregion
}

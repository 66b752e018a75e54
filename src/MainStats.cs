/*
 * Holds an object's named stats and the skills it has achieved, and applies each skill's effects
 * when it is gained. Health is registered under HealthStatName in the constructor and again in
 * Awake after Unity deserializes the field. AddSkill looks a skill up in the SkillController list,
 * records it, reports it to the quest system, then raises levels, adds stat bonuses, widens the
 * camera view or unlocks craft, drop, skill and building entries by effect key. Loading saved data
 * replays AddSkill for each stored id, so effects are applied again.
 */
using MindClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainStats : MonoBehaviour
{
    /// <summary>
    /// Enum names are passed as effect ids to CreateEffect in Start.
    /// </summary>
    public List<EffectsSystem.EFFECT_IDS> BaseStartEffects = new List<EffectsSystem.EFFECT_IDS>();
    public Dictionary<string, SkillInfo> AchievedSkills = new Dictionary<string, SkillInfo>();
    /// <summary>
    /// Keyed by effect key; Dictionary.Add throws if the same key is unlocked twice.
    /// </summary>
    public Dictionary<string, bool> UnlockedCraftItems = new Dictionary<string, bool>();
    /// <summary>
    /// Keyed by the effect's value, not its key.
    /// </summary>
    public Dictionary<string, bool> UnlockedDropItems = new Dictionary<string, bool>();
    public Dictionary<string, Stat> Stats = new Dictionary<string, Stat>();

    public const string HealthStatName = "Health";
    [SerializeField]
    private Stat health = new Stat(HealthStatName);
    float skillStudyElapsedTime;

    MainLogic pMainLogic;
    [SerializeField]
    ObjectType selfType;
    EffectsController pEffectsController;
    public event SendUICommand UICommandEvent;
    public delegate void SendUICommand(int code, string _text);

    public float SkillStudyElapsedTime
    {
        get
        {
            return skillStudyElapsedTime;
        }
    }

    public MainStats()
    {
        Stats.Add(HealthStatName, health);
    }

    protected virtual void Awake()
    {
        // loading the serialized fields replaced the stat the constructor registered
        Stats[HealthStatName] = health;
        // Fetches the SkillController singleton here, before Start or any AddSkill call uses it.
        Singleton<SkillController>.GetInstance();
    }

    protected virtual void Start()
    {
        foreach (var item in BaseStartEffects)
        {
            effectsController.AddEffect(gameObject, Singleton<EffectsSystem>.GetInstance().CreateEffect(item.ToString()));
        }
    }

    public MainLogic mainLogic
    {
        get
        {
            if (!pMainLogic)
            {
                // Searched lazily with parent priority and cached; Unity's null check makes a
                // destroyed reference trigger a new search.
                pMainLogic = (MainLogic)ComponentSeeker.FindComponentInGameObject(gameObject, typeof(MainLogic), ComponentSeeker.SeekPriority.Parent);
            }
            return pMainLogic;
        }
    }

    public ObjectType SelfType
    {
        get
        {
            return selfType;
        }
    }

    public EffectsController effectsController
    {
        get
        {
            if (pEffectsController == null)
            {
                // Adds a new EffectsController on first access rather than looking for one already
                // on the object.
                pEffectsController = gameObject.AddComponent<EffectsController>();
            }
            return pEffectsController;
        }
    }

    public Stat Health
    {
        get
        {
            if (health == null)
            {
                health = Stats[HealthStatName];
            }
            return health;
        }
    }

    public virtual Stat GetStat(string name)
    {
        // Missing names return null after a warning, so callers using the result directly need the
        // stat to exist.
        if (!Stats.ContainsKey(name))
        {
            Debug.LogWarning("Can't find " + name + " in stats dictionary");
            return null;
        }
        return Stats[name];
    }

    //Achieved skill by resarch
    public void AddSkill(string skillId)
    {

        SkillController skillController = Singleton<SkillController>.GetInstance();

        SkillInfo skill = new SkillInfo();

        if (skillController.SkillList.ContainsKey(skillId))
        {
            skill = skillController.SkillList[skillId];
        }
        else if (!AchievedSkills.ContainsKey(skillId))
            AchievedSkills.Add(skillId, skill);
        // An id absent from SkillList was just stored above with a fresh SkillInfo, so it fails
        // this key check and reaches the already-achieved log; listed ids are recorded and
        // reported once.
        if (!AchievedSkills.ContainsKey(skillId) && skill.id != string.Empty)
        {
            AchievedSkills.Add(skillId, skill);
            Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Research, skillId);

            switch (skill.skillType)
            {
                case SkillType.mainLevel:
                    skillController.ShelterLevel++;
                    break;
                case SkillType.statchange:
                    if (skill.Effects.Count > 0)
                    {
                        foreach (var item in skill.Effects)
                        {
                            switch (item.Key)
                            {
                                case "stat_viewradius":
                                    // The value is a percentage of the current camera height and
                                    // distance, e.g. 20 pushes the view out by a fifth.
                                    CameraMovement.Instance.IncreaseRadius(Convert.ToSingle(item.Value));
                                    break;
                                default:
                                    // Any other key must name an entry in Stats; its value is
                                    // added to that stat's Bonus.
                                    Stat newStat = GetStat(item.Key);
                                    newStat.Bonus += Convert.ToSingle(item.Value);
                                    break;
                            }
                        }
                    }
                    break;
                case SkillType.unlock:
                    foreach (var item in skill.Effects)
                    {
                        if (item.Key.StartsWith("Item"))
                        {
                            // The craft ability message fires only for the first craft unlock,
                            // while the dictionary is still empty.
                            if (UnlockedCraftItems.Count == 0)
                            {
                                ShowCommandEvent(1, LocalizationSystem.GetInstance().GetText("Message:newability") + ": " + LocalizationSystem.GetInstance().GetText("Ability:craft").ToUpper());
                            }
                            UnlockedCraftItems.Add(item.Key, true);
                            ShowCommandEvent(1, LocalizationSystem.GetInstance().GetText("Message:newcraftitem") + ": " + LocalizationSystem.GetInstance().GetText(item.Key).ToUpper());
                        }
                        else if (item.Key.StartsWith("drop"))
                        {
                            // The drop prefix only selects this branch; the value, cast to string,
                            // becomes the stored id.
                            UnlockedDropItems.Add((string)item.Value, true);
                        }
                        else if (item.Key.StartsWith("skill"))
                        {
                            switch (item.Key)
                            {
                                case "skill_evasion":
                                    ControlController controlController = (ControlController)ComponentSeeker.FindComponentInGameObject(gameObject, typeof(ControlController), ComponentSeeker.SeekPriority.Parent);
                                    controlController.canDodge = true;
                                    ShowCommandEvent(1, LocalizationSystem.GetInstance().GetText("Message:newability") + ": " + LocalizationSystem.GetInstance().GetText("Ability:dodge").ToUpper());
                                    break;
                            }
                        }
                        else if (item.Key.StartsWith("build"))
                        {
                            switch (item.Key)
                            {
                                case "build_workshop":
                                    ShowCommandEvent(1, LocalizationSystem.GetInstance().GetText("Message:newbuilding") + ": " + LocalizationSystem.GetInstance().GetText("Building:workshop").ToUpper());
                                    break;
                                case "build_campfire":
                                    ShowCommandEvent(1, LocalizationSystem.GetInstance().GetText("Message:newbuilding") + ": " + LocalizationSystem.GetInstance().GetText("Building:campfire").ToUpper());
                                    break;
                            }
                        }
                    }
                    break;
            }
            if(skillId == "shelterLevel2")
            {
                effectsController.AddEffect(gameObject, Singleton<EffectsSystem>.GetInstance().CreateEffect("Eff_In_House"));
            }

            if (skillId == "workshopLevel1")
            {
                ShowCommandEvent(2, "craft");
            }

            // Advances the tutorial only while it exists and sits at step 4.
            if (Singleton<TutorialSystem>.IsInstance() && skillId == "campfire" && Singleton<TutorialSystem>.GetInstance().currentStep == 4)
            {
                Singleton<TutorialSystem>.GetInstance().NextStep(true);
            }
        }
        else
        {
            Debug.Log("Skill already achieved");
        }


    }
    /// <summary>
    /// Counts StudyTime down once per frame, readable through SkillStudyElapsedTime, then records
    /// the skill without applying its effects; StudyTime 3 at 60 fps takes about 180 frames.
    /// </summary>
    IEnumerator AchievingSkillProcess(string skillId)
    {
        
        SkillController skillController = Singleton<SkillController>.GetInstance();

        SkillInfo skill = new SkillInfo();

        // These two ids keep a fresh SkillInfo; any other id missing from SkillList throws at the
        // indexer.
        if (skillId != "shelterLevel1" && skillId != "workshopLevel1")
        {
            skill = skillController.SkillList[skillId];
        }

        skillStudyElapsedTime = skill.StudyTime;
        
        if (!AchievedSkills.ContainsKey(skillId))
        {
            while (skillStudyElapsedTime > 0)
            {
                skillStudyElapsedTime -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            skillStudyElapsedTime = 0;
            AchievedSkills.Add(skillId, skill);
        }
        else
        {
            Debug.Log("Skill already achieved");
        }
    }

    public JSONObject GetAchievedSkills()
    {
        JSONObject lResult = new JSONObject();
        foreach (string it in AchievedSkills.Keys)
        {
            lResult.Add(it);
        }
        return lResult;
    }

    public Bson.BSONObject GetBsonAchievedSkills()
    {
        Bson.BSONObject lResult = new Bson.BSONObject();
        foreach (string it in AchievedSkills.Keys)
        {
            // Each id maps to true; SetBsonAchievedSkills reads only the keys.
            lResult.Add(it, new Bson.BSONValue(true));
        }
        return lResult;
    }

    public void SetBsonAchievedSkills(Bson.BSONObject p_Skills)
    {
        foreach (string it in p_Skills.Keys)
        {
            // Runs the full AddSkill path, so quest events, stat bonuses and unlock messages fire
            // again on load.
            AddSkill(it);
        }
    }
    public void ShowCommandEvent(int p_Code, string p_Text)
    {
        // With no subscribers the message is dropped.
        if (UICommandEvent != null)
        {
            UICommandEvent(p_Code, p_Text);
        }
    }
}

// The game's databases, each read through its own system, and the ids that the data files name in each other.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Bson;
using Craft;
using UnityEngine;
using UnityEngine.UI;
using WorldGeneration;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        /// <summary>A fresh engine and quest system, and a character's stats on a live object.</summary>
        static MainStats NewStats()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            QuestSystem.ShutDown();
            QuestParse.ShutDown();
            return new GameObject("Player").AddComponent<MainStats>();
        }

        static IEnumerable<string> Ids(string file, string element)
        {
            var xml = new XmlDocument();
            xml.LoadXml(Resources.Load<TextAsset>("Data/" + file).text);
            return xml.GetElementsByTagName(element).Cast<XmlNode>().Select(n => n.Attributes["id"].Value).ToList();
        }

        [Fact]
        public void ItemsAreCreatedWithTheirEffectsAndModifiers()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            ItemSystem.ShutDown();
            EffectsSystem.ShutDown();
            ItemSystem items = ItemSystem.GetInstance();

            ItemObject knife = items.CreateObject("Item:IronKnife");

            Assert.Equal(ItemSystem.ItemType.Weapon, knife.Type);
            Assert.Equal(ItemSystem.WeaponType.Pricking, knife.WeaponType);
            Assert.Equal(150f, knife.Durability);
            Effect bleeding = Assert.Single(knife.EffectList);
            BehaviorBase behaviour = Assert.Single(bleeding.EffectBehaviors.Keys);
            Assert.Equal("HealthChange", behaviour.EffectBehaviorName);
            Assert.Equal(-3f, behaviour.Value);
            Assert.Equal(5f, behaviour.Duration);
            Assert.Equal(-2f, EffectsSystem.GetInstance().CreateEffect("Eff_Bleeding").EffectBehaviors.Keys.Single().Value);
            Assert.Equal(50, items.GetBalance("Item:IronKnife").effects["Eff_Bleeding"].chance);
            Assert.True(items.GetBalance("Item:IronKnife").effects["Eff_Bleeding"].usableOnHit);
            ItemObject arrow = items.CreateObject("Item:PoisonArrow");
            Assert.Equal("Item:Bow", arrow.ParentId);
            Assert.Equal(new[] { "Enemy" }, arrow.TargetList);

            Assert.False(items.IsThereItemToList("Item:Nope"));
            Assert.Throws<KeyNotFoundException>(() => items.CreateObject("Item:Nope"));
        }

        [Fact]
        public void WeaponsHaveTheirBalanceAndUnknownIdsFallBackToFists()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            WeaponSystem.ShutDown();

            WeaponSystem.WeaponBalance bow = WeaponSystem.GetInstance().GetBalance("Item:Bow");
            WeaponSystem.WeaponBalance knife = WeaponSystem.GetInstance().GetBalance("Item:IronKnife");
            WeaponSystem.WeaponBalance fist = WeaponSystem.GetInstance().GetBalance("Item:Stick");

            Assert.Equal(new[] { 5f, 9f, 1f }, new[] { bow.minValue, bow.maxValue, bow.attackSpeed });
            Assert.Equal(WeaponSystem.WeaponPosition.palm2, bow.position);
            Assert.Equal(WeaponSystem.AnimationType.sword, bow.animType);
            Assert.True(bow.range);
            Assert.Equal(1.3f, knife.attackSpeed);
            Assert.False(knife.range);
            Assert.Equal(new[] { 1f, 2f, 1f }, new[] { fist.minValue, fist.maxValue, fist.attackSpeed });
            Assert.Equal(WeaponSystem.WeaponPosition.arm2, fist.position);
            Assert.Equal(WeaponSystem.AnimationType.bracelet, fist.animType);
        }

        [Fact]
        public void RecipesAreOfferedOnlyForItemsThatSkillsUnlocked()
        {
            MainStats stats = NewStats();
            CraftSystem.ShutDown();
            Assert.Null(CraftSystem.GetInstance().GetReceiptList(CraftType.Weapon, stats));

            stats.AddSkill("toolsBasic");

            Dictionary<string, CraftMainItem> weapons = CraftSystem.GetInstance().GetReceiptList(CraftType.Weapon, stats);
            Assert.Equal(new[] { "Item:StoneAxe", "Item:Club" }, weapons.Keys);
            Assert.Equal(new[] { "Item:Wood:3", "Item:Stone:2" }, weapons["Item:StoneAxe"].partItems.Select(p => p.itemId + ":" + p.count));
            Assert.False(weapons["Item:StoneAxe"].near);
            Assert.Equal(new[] { "Item:Stick", "Item:Rope" }, CraftSystem.GetInstance().GetReceiptList(CraftType.Goods, stats).Keys);
            Assert.Null(CraftSystem.GetInstance().GetReceiptList(CraftType.Traps, stats));
            Assert.Throws<KeyNotFoundException>(() => CraftSystem.GetInstance().GetReceipt("Item:Wood"));
        }

        [Fact]
        public void ColorsAndSpritesResolveByIdAndUnknownIdsThrow()
        {
            ColorSystem.ShutDown();
            SpritesCollection.ShutDown();

            Color green = ColorSystem.GetInstance().GetColor("green");
            Sprite wood = SpritesCollection.GetInstance().GetSprite("res_wood");

            Assert.Equal(new[] { 0x60, 0xC0, 0x40, 0xFF }, new[] { green.r, green.g, green.b, green.a }.Select(c => (int)Math.Round(c * 255)));
            Assert.Equal("res_wood", wood.name);
            Assert.Throws<KeyNotFoundException>(() => ColorSystem.GetInstance().GetColor("purple"));
            Assert.Throws<KeyNotFoundException>(() => SpritesCollection.GetInstance().GetSprite("res_gold"));
        }

        [Fact]
        public void SceneObjectBalanceMergesActorsMiningBuildsAndTheProfile()
        {
            SceneObjectSystem.ShutDown();
            ActorsDataSystem.ShutDown();
            MiningDataSystem.ShutDown();
            BuildSystem.ShutDown();
            Profile.ShutDown();

            Dictionary<string, JSONObject> data = SceneObjectSystem.GetInstance().GetData;

            Assert.Equal(new[] { "Wolf", "Hare", "Deer", "Boar", "Tree", "Stone", "IronOre", "Bush", "shelter", "workshop", "campfire", "Player" }, data.Keys);
            Assert.Equal(60f, data["Wolf"]["Stats"]["Health"]["MaxValue"].f);
            Assert.Equal("Berries", data["Bush"]["MiningResName"].str);
            Assert.Equal(15f, data["shelter"]["Requires"]["Wood"].n);
            Assert.Equal("Player", data["Player"]["Network_ID"].str);
            Assert.Throws<KeyNotFoundException>(() => data["Bear"]);
        }

        [Fact]
        public void AnEffectAppliesItsBehavioursToTheTargetsStats()
        {
            MainStats target = NewStats();
            EffectsSystem.ShutDown();
            Effect potion = EffectsSystem.GetInstance().CreateEffect("Eff_Potion");
            target.Health.Value = 50f;

            potion.UseEffect(target.gameObject, target.gameObject);

            Assert.Equal(90f, target.Health.Value);
            Assert.Equal(new[] { "HealthChange", "SpeedTempChange" }, potion.EffectBehaviors.Keys.Select(b => b.EffectBehaviorName));
            Assert.Equal(10f, potion.EffectBehaviors.Keys.Last().Duration);
            Assert.Equal("Textures/Effects/Potion", potion.EffectTexturePath);
            Assert.False(EffectsSystem.GetInstance().CreateEffect("Eff_Satiety").EffectIsVisibleInPanel);
            Assert.Throws<KeyNotFoundException>(() => EffectsSystem.GetInstance().CreateEffect("Eff_Nope"));
        }

        [Fact]
        public void TwoPoisonsStackIntoAStrongPoison()
        {
            MainStats target = NewStats();
            EffectStackSystem.ShutDown();
            EffectsController controller = target.effectsController;
            var poisons = new List<Effect> { EffectsSystem.GetInstance().CreateEffect("Eff_Poison") };
            controller.ActiveEffects["Eff_Poison"] = poisons;

            Assert.Equal(string.Empty, controller.EffectStackController.GetStackEffect("Eff_Poison"));
            poisons.Add(EffectsSystem.GetInstance().CreateEffect("Eff_Poison"));
            Assert.Equal("Eff_StrongPoison", controller.EffectStackController.GetStackEffect("Eff_Poison"));

            Assert.False(controller.ActiveEffects.ContainsKey("Eff_Poison"));
            Assert.Throws<KeyNotFoundException>(() => controller.EffectStackController.GetStackEffect("Eff_Heat"));
        }

        [Fact]
        public void QuestChainActivatesOnTheStartEventAndSurvivesASave()
        {
            NewStats();
            new GameObject("QuestPanel").AddComponent<QuestPanelUI>();
            QuestSystem quests = QuestSystem.GetInstance();

            quests.NotifyEvent(QuestDependency.DependencyType.Kill, "Wolf");
            quests.NotifyEvent(QuestDependency.DependencyType.Start, "Main_tutor");
            quests.NotifyEvent(QuestDependency.DependencyType.Collect, "tutorialResources");
            quests.NotifyEvent(QuestDependency.DependencyType.Research, "workshopLevel1");
            quests.NotifyEvent(QuestDependency.DependencyType.Craft, "Item:StoneAxe");
            byte[] save = SimpleBSON.Dump(quests.GetBsonData());
            QuestSystem.ShutDown();
            QuestParse.ShutDown();
            QuestSystem.GetInstance().SetBsonData(SimpleBSON.Load(save));
            Game.Frames(1);

            BSONObject loaded = QuestSystem.GetInstance().GetBsonData();
            Assert.Equal(new[] { "Quest:Tutorial:Gather" }, Strings(loaded["CompletedQuestList"]));
            Assert.Equal(new[] { "Quest:Tutorial:Shelter" }, Strings(loaded["ActivatedQuestList"]));
            Assert.Equal(new[] { "Quest:Hunt:Wolf", "Quest:Tutorial:Workshop", "Quest:Tutorial:Axe" }, Strings(loaded["EarlyCompletedQuestList"]));

            // the workshop and the axe made before the campfire was researched: their quests complete when they come
            QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Research, "shelterLevel1");
            QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Research, "campfire");
            Assert.Equal(new[] { "Quest:IRIS816Flight:TryToFind" }, Strings(QuestSystem.GetInstance().GetBsonData()["ActivatedQuestList"]));
        }

        static IEnumerable<string> Strings(BSONValue array)
        {
            var list = (BSONArray)array;
            return Enumerable.Range(0, list.Count).Select(i => list[i].stringValue);
        }

        [Fact]
        public void SkillTreeOffersTheNextSkillAllowedByItsRequirementsAndShelterLevel()
        {
            MainStats stats = NewStats();
            SkillController.ShutDown();
            SkillController skills = SkillController.GetInstance();

            stats.AddSkill("shelterLevel1");
            stats.AddSkill("workshopLevel1");
            stats.AddSkill("bowcraft");

            Assert.Equal(1, skills.ShelterLevel);
            Assert.Equal("campfire", skills.CheckAvailableSkill(stats, "cat_survival").id);
            Assert.Equal("shelterLevel2", skills.CheckAvailableSkill(stats, "cat_shelterUpgrade").id);
            Assert.Null(skills.CheckAvailableSkill(stats, "cat_weapons"));
            skills.ShelterLevel = 2;
            SkillInfo poisonArrows = skills.CheckAvailableSkill(stats, "cat_weapons");
            Assert.Equal("poisonArrows", poisonArrows.id);
            Assert.Equal(4, poisonArrows.ReqResources[ResourceTypes.Wood]);
            Assert.Throws<KeyNotFoundException>(() => skills.CheckAvailableSkill(stats, "cat_magic"));
        }

        [Fact]
        public void HouseHasItsEffectsQuestsDialogAndStageItems()
        {
            House.HouseSystem.ShutDown();

            House.HouseSystem.HouseParameter house = House.HouseSystem.GetInstance().GetHouseParameters(1);

            Assert.Equal("Prefabs/Houses/House01", house.PrefabPath);
            Assert.Equal(string.Empty, house.KeyId);
            Assert.Equal(new[] { "Eff_In_House" }, house.EffectsId);
            Assert.Equal("Quest:House:Explore", Assert.Single(house.Quests).Id);
            Assert.Equal(1, house.DialogId);
            Assert.Equal(new[] { 0, 1 }, house.Stages.Select(s => s.Id));
            House.HouseSystem.HouseItem food = house.Stages[0].Items[0];
            Assert.Equal("Item:CannedFood", food.Id);
            Assert.Equal(80, food.Chance);
            Assert.Equal(new Vector3(1f, 0f, 1f), food.Position);
            Assert.Throws<KeyNotFoundException>(() => House.HouseSystem.GetInstance().GetHouseParameters(2));
        }

        [Fact]
        public void MindsAndDiariesAreKnownByIdAndUnknownIdsThrow()
        {
            MindClasses.MindSystem.ShutDown();
            Diary.System.ShutDown();

            Assert.True(MindClasses.MindSystem.GetInstance().CanShow("HouseFound"));
            Assert.Equal(new[] { "Diary:1_0", "Diary:1_1" }, Diary.System.GetInstance().GetProperties(1).texts);
            Assert.Equal(new[] { "Diary:2_0" }, Diary.System.GetInstance().GetProperties(2).texts);
            Assert.Throws<KeyNotFoundException>(() => MindClasses.MindSystem.GetInstance().CanShow("Nope"));
            Assert.Throws<KeyNotFoundException>(() => Diary.System.GetInstance().GetProperties(3));
        }

        [Fact]
        public void DialogWindowShowsItsPagesInTurn()
        {
            NewStats();
            new GameObject("Canvas").AddComponent<GUICanvasSoul>().gameInterface = new GameObject("GameInterface");
            MiniWindow.DialogSystem.ShutDown();

            try
            {
                MiniWindow.DialogSystem.GetInstance().CreateDialogWindowFromScreenPosition("1", Vector2.zero);
                var dialog = UnityEngine.Object.FindObjectOfType<MiniWindow.Dialog>();
                Func<string[]> texts = () => dialog.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

                Assert.Equal(new[] { "Somebody lived here.", "1/2" }, texts());
                Game.Frames(80);
                Assert.Equal(new[] { "Maybe they left something useful.", "2/2" }, texts());
                Game.Frames(80);
                Assert.Null(UnityEngine.Object.FindObjectOfType<MiniWindow.Dialog>());
            }
            // The canvas loaded the play scene's databases; the next play scene loads them anew.
            finally { InitializeScene.ShutDown(); }
        }

        [Fact]
        public void RegionIsBuiltFromItsTilesAndUnknownTilesAndPrefabsAreReported()
        {
            WorldRegionSystem.ShutDown();
            WorldTileSystem.ShutDown();
            WorldEnvironmentSystem.ShutDown();
            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                var region = new QuestRegion(WorldRegionSystem.GetInstance().GetRegionData("StartRegion"), new GameWorld(8, 8));

                Assert.Equal(Region.RegionType.Quest, region.regionType);
                Assert.Equal("Quest:Tutorial:Gather", region.questId);
                Assert.Equal(new[] { "StartCamp", "Forest", "Meadow" }, Enumerable.Range(0, 3).Select(i => region[i].Id));
                Assert.Equal(1, region[2].Pos.y);
                Assert.Equal("Textures/Map/StartCamp", region[0].mapImagePath);
                Assert.NotEmpty(region[1].objectsData.Keys);
                Assert.Empty(errors);

                Assert.Null(WorldTileSystem.GetInstance().GetData("Swamp"));
                Assert.Null(WorldEnvironmentSystem.GetInstance().GetPrefabObject("Swamp01"));
                Assert.Equal(new[] { "Cannot parse tile: Swamp", "Cannot find prefab: Swamp01" }, errors);
                Assert.Throws<KeyNotFoundException>(() => WorldRegionSystem.GetInstance().GetRegionData("SwampRegion"));
            }
            finally
            {
                Application.logMessageReceived -= log;
                // Their prefabs die with the engine: later tests load them anew.
                WorldTileSystem.ShutDown();
                WorldEnvironmentSystem.ShutDown();
            }
        }

        [Fact]
        public void EveryIdTheDataNamesResolves()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var missing = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) missing.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                ItemSystem items = ItemSystem.GetInstance();
                Func<string, bool> isEffect = id => { try { EffectsSystem.GetInstance().GetBalance(id); return true; } catch (KeyNotFoundException) { return false; } };
                Action<bool, string> need = (ok, what) => { if (!ok) missing.Add(what); };
                Action<string, string> item = (id, where) => need(items.IsThereItemToList(id), where + " names item " + id);
                Action<string, string> effect = (id, where) => need(isEffect(id), where + " names effect " + id);
                List<Quest> quests = new QuestParse().Parse();
                Dictionary<string, SkillInfo> skills = SkillController.GetInstance().SkillList;
                Dictionary<string, JSONObject> balance = SceneObjectSystem.GetInstance().GetData;

                foreach (string id in Ids("ItemList", "Item"))
                {
                    need(items.CreateObject(id).EffectList.Count == items.GetBalance(id).effects.Count, id + " has an effect that fails");
                    if (items.GetBalance(id).parentId != string.Empty) item(items.GetBalance(id).parentId, id);
                }
                foreach (string id in Ids("CraftList", "MainItem"))
                    foreach (string part in CraftSystem.GetInstance().GetReceipt(id).partItems.Select(p => p.itemId).Append(id))
                        item(part, "recipe " + id);
                foreach (string id in Ids("WeaponList", "Weapon")) item(id, "weapon list");
                foreach (string id in Enum.GetNames(typeof(EffectsSystem.EFFECT_IDS))) effect(id, "EFFECT_IDS");
                foreach (JSONObject id in balance["Player"]["BaseStartEffects"].list) effect(id.str, "profile");
                foreach (KeyValuePair<string, JSONObject> actor in balance)
                {
                    if (actor.Value.HasField("Inventory"))
                        foreach (JSONObject slot in actor.Value["Inventory"].list) item(slot["Item"].str, actor.Key);
                    if (actor.Value.HasField("MiningResName")) item("Item:" + actor.Value["MiningResName"].str, actor.Key);
                }
                foreach (KeyValuePair<string, List<EffectStackSystem.StackCondition>> stack in EffectStackSystem.GetInstance().Balance)
                    foreach (EffectStackSystem.StackCondition condition in stack.Value)
                        foreach (string id in condition.quaredEffectIDS.Keys.Append(condition.resultEffectID).Append(stack.Key)) effect(id, "stack");
                foreach (SkillInfo skill in skills.Values)
                {
                    need(skill.ReqSkill == string.Empty || skills.ContainsKey(skill.ReqSkill), skill.id + " requires " + skill.ReqSkill);
                    foreach (KeyValuePair<string, object> unlock in skill.Effects)
                    {
                        if (unlock.Key.StartsWith("Item")) item(unlock.Key, skill.id);
                        if (unlock.Key.StartsWith("drop")) effect("Eff_" + unlock.Value, skill.id);
                    }
                }
                foreach (Quest quest in quests)
                    foreach (QuestDependency d in quest.ActivationDependency.Concat(quest.CompleteDependency))
                    {
                        string where = quest.Id + " " + d.Type;
                        switch (d.Type)
                        {
                            case QuestDependency.DependencyType.CompleteQuest: need(quests.Any(q => q.Id == d.Value), where + " names quest " + d.Value); break;
                            case QuestDependency.DependencyType.Craft: case QuestDependency.DependencyType.Use: item(d.Value, where); break;
                            case QuestDependency.DependencyType.Research: need(skills.ContainsKey(d.Value), where + " names skill " + d.Value); break;
                            case QuestDependency.DependencyType.Kill: need(balance.ContainsKey(d.Value), where + " names actor " + d.Value); break;
                        }
                    }
                foreach (string id in Ids("HouseList", "house"))
                {
                    House.HouseSystem.HouseParameter house = House.HouseSystem.GetInstance().GetHouseParameters(int.Parse(id));
                    foreach (string e in house.EffectsId) effect(e, "house " + id);
                    foreach (House.HouseSystem.HouseQuest q in house.Quests) need(quests.Any(x => x.Id == q.Id), "house " + id + " names quest " + q.Id);
                    foreach (House.HouseSystem.HouseItem i in house.Stages.SelectMany(s => s.Items)) item(i.Id, "house " + id);
                }
                foreach (KeyValuePair<string, JSONObject> region in WorldRegionSystem.GetInstance().GetData())
                {
                    if (region.Value.HasField("questId")) need(quests.Any(q => q.Id == region.Value["questId"].str), region.Key + " names quest");
                    foreach (JSONObject tile in region.Value["tiles"].list)
                        need(WorldTileSystem.GetInstance().GetData(tile["id"].str) != null, region.Key + " names tile " + tile["id"].str);
                }
                foreach (TextAsset tile in Resources.LoadAll<TextAsset>("Data/WorldGeneration/Tiles/Bson"))
                {
                    BSONObject objects = (BSONObject)WorldTileSystem.GetInstance().GetData(tile.name)["WorldObjects"];
                    foreach (string name in objects.Keys) WorldEnvironmentSystem.GetInstance().GetPrefabObject(objects[name]["PrefabID"].stringValue);
                }
            }
            finally
            {
                Application.logMessageReceived -= log;
                // Their prefabs die with the engine: later tests load them anew.
                WorldTileSystem.ShutDown();
                WorldEnvironmentSystem.ShutDown();
            }

            Assert.Empty(missing);
        }
    }
}

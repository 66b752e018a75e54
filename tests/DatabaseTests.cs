// The game's databases, each read through its own system, and the ids that the data files name in each other.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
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
            // Some tests switch to de-DE, so the culture is set back to invariant first; the
            // player and quest state are then not built under whatever culture a previous test
            // left.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The engine is reset before the two quest singletons go, so each caller gets an empty
            // scene. The quest tests rely on their saved lists holding only what their own events
            // caused.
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

            // Assert.Single checks that there is exactly one effect and exactly one behaviour, and
            // hands that one back.
            Effect bleeding = Assert.Single(knife.EffectList);
            BehaviorBase behaviour = Assert.Single(bleeding.EffectBehaviors.Keys);
            // The knife's bleeding carries -3, while a bleeding made straight from the effects
            // system carries -2. So the item's own modifier is applied to the effect it creates,
            // not just the effect's base value.
            Assert.Equal(-3f, behaviour.Value);
            Assert.Equal(-2f, EffectsSystem.GetInstance().CreateEffect("Eff_Bleeding").EffectBehaviors.Keys.Single().Value);
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // the effects' data writes decimals with a point
            // Under de-DE the point is a group separator, so a culture-sensitive parse of a value
            // written 0.1 would give 1. The expected 0.1 holds only if the effect data is read
            // independently of the current culture.
            Assert.Equal(0.1f, EffectsSystem.GetInstance().CreateEffect("Eff_BaseHealthEffect").EffectBehaviors.Keys.Single().Value);
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // An unknown id answers false rather than throwing.
            Assert.False(items.IsThereItemToList("Item:Nope"));
        }

        [Fact]
        public void WeaponsHaveTheirBalanceAndUnknownIdsFallBackToFists()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device that writes decimals with a comma
            WeaponSystem.ShutDown();

            // Both balances are read while de-DE is active. The culture is restored before any
            // assertion, so a failing assert does not leave de-DE behind for other tests.
            WeaponSystem.WeaponBalance bow = WeaponSystem.GetInstance().GetBalance("Item:Bow");
            // Item:Stick has no weapon entry, so GetBalance gives the fist balance instead of
            // failing.
            WeaponSystem.WeaponBalance fist = WeaponSystem.GetInstance().GetBalance("Item:Stick");
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.True(bow.range);
            // Under de-DE a culture-sensitive parse of 1.2 would read 12, so this value checks
            // that the weapon list was parsed with a point.
            Assert.Equal(1.2f, WeaponSystem.GetInstance().GetBalance("Item:Club").attackSpeed);
            Assert.Equal(new[] { 1f, 2f, 1f }, new[] { fist.minValue, fist.maxValue, fist.attackSpeed });
            Assert.Equal(WeaponSystem.WeaponPosition.arm2, fist.position);
            Assert.Equal(WeaponSystem.AnimationType.bracelet, fist.animType);
        }

        [Fact]
        public void RecipesAreOfferedOnlyForItemsThatSkillsUnlocked()
        {
            MainStats stats = NewStats();
            CraftSystem.ShutDown();
            // Without the unlocking skill the list is null, not empty.
            Assert.Null(CraftSystem.GetInstance().GetReceiptList(CraftType.Weapon, stats));

            stats.AddSkill("toolsBasic");

            // Keys are compared as an ordered sequence, so the recipes must come back in exactly
            // this order.
            Assert.Equal(new[] { "Item:StoneAxe", "Item:Club" }, CraftSystem.GetInstance().GetReceiptList(CraftType.Weapon, stats).Keys);
        }

        [Fact]
        public void ColorsAndSpritesResolveById()
        {
            ColorSystem.ShutDown();
            SpritesCollection.ShutDown();

            Color green = ColorSystem.GetInstance().GetColor("green");

            // Components are compared as 0–255 integers after rounding. For example, 0x60 accepts
            // any red whose round(c*255) is 96, which avoids exact float equality.
            Assert.Equal(new[] { 0x60, 0xC0, 0x40, 0xFF }, new[] { green.r, green.g, green.b, green.a }.Select(c => (int)Math.Round(c * 255)));
            Assert.NotNull(SpritesCollection.GetInstance().GetSprite("res_wood"));
        }

        [Fact]
        public void SceneObjectBalanceMergesActorsMiningBuildsAndTheProfile()
        {
            // All five sources are shut down so the merged table is rebuilt from each. The keys
            // are compared in order, so both the set of ids and their sequence are checked.
            SceneObjectSystem.ShutDown();
            ActorsDataSystem.ShutDown();
            MiningDataSystem.ShutDown();
            BuildSystem.ShutDown();
            Profile.ShutDown();

            Assert.Equal(new[] { "Wolf", "Hare", "Deer", "Boar", "Tree", "Stone", "IronOre", "Bush", "shelter", "workshop", "campfire", "Player" },
                SceneObjectSystem.GetInstance().GetData.Keys);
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

            // a percentage is of the stat's maximum, once or as a coefficient; a drop chance ends with its duration
            GameObject go = target.gameObject;
            target.Health.MaxValue = 200f;
            // With a maximum of 200, "10%" is 20: the one-off change lifts 90 to 110.
            new StatOnceChange("Health", "10%", b => { }).PerformBehavior(go, go);
            Assert.Equal(110f, target.Health.Value);
            // The coefficient change records the same 20 in CoeffDelta instead of adding it to
            // Value.
            new StatCoeffChange("Health", "10%", b => { }).PerformBehavior(go, go);
            Assert.Equal(20f, target.Health.CoeffDelta);
            // The drop chance is written to the target's CreatureInventory. Its MayDropable table
            // holds the item only while the change lasts.
            var inventory = go.AddComponent<CreatureInventory>();
            bool over = false;
            // The last argument is called when the behaviour ends. Here it sets over, which is
            // checked once the duration has run out.
            new DropChanger("Item:Leather", "0.5", "1", b => over = true).PerformBehavior(go, go);
            Assert.True(inventory.MayDropable.ContainsKey("Item:Leather"));
            // Forty-five frames must outlast the duration "1": the entry is then gone and the end
            // callback has run.
            Game.Frames(45);
            Assert.False(inventory.MayDropable.ContainsKey("Item:Leather"));
            Assert.True(over);
        }

        [Fact]
        public void ASkillsHealthBonusStaysTenPercentThroughHits()
        {
            MainStats stats = NewStats();
            stats.AddSkill("toughness");

            // Two separate hits rather than one of 20, so the bonus has to hold across more than
            // one change. The result is compared to three decimal places.
            stats.Health.Value -= 10f;
            stats.Health.Value -= 10f;

            Assert.Equal(90f, stats.Health.Value, 3);
        }

        [Fact]
        public void ALifeStatsChangerMovesItsStatOncePerDelayByWhatItsSendersAdd()
        {
            MainStats stats = NewStats();
            var changer = stats.gameObject.AddComponent<LifeStatsChanger>();
            changer.SetAffectedParameter(stats.Health);
            changer.AddValue("fire", -2f);
            changer.AddValue("frost", -3f);
            // Senders are kept by name. Removing fire leaves only frost's -3, so value is the sum
            // of the remaining senders.
            changer.RemoveValue("fire");
            Assert.Equal(-3f, changer.value);

            // A frame runs before Enable is switched off and on. The toggle must keep the senders
            // and the ticking, so that after 45 more frames Health is at the expected 91.
            Game.Frames(1);
            changer.Enable = false;
            changer.Enable = true;
            Game.Frames(45);
            Assert.Equal(91f, stats.Health.Value);
        }

        [Fact]
        public void OnlyTheFirstWarmthWorksAndAPoisonLeftRunningIsNotAppliedAgain()
        {
            MainStats target = NewStats();
            EffectStackSystem.ShutDown();
            GameObject go = target.gameObject;
            EffectsController controller = target.effectsController;
            // Three identical warmths are all kept under one key, in the order added, but only the
            // first is effective.
            for (int i = 0; i < 3; i++) controller.AddEffect(go, EffectsSystem.GetInstance().CreateEffect("Eff_Warm"));
            Assert.Equal(new[] { true, false, false }, controller.ActiveEffects["Eff_Warm"].Select(e => e.IsEffective));

            EffectStackSystem.GetInstance().Balance["Eff_Poison"].Clear(); // poisons that do not stack
            int shown = 0;
            // Counts every effect the controller announces as added.
            controller.effectAdded += e => shown++;
            Effect first = EffectsSystem.GetInstance().CreateEffect("Eff_Poison"), second = EffectsSystem.GetInstance().CreateEffect("Eff_Poison");
            first.usePopupInfo = second.usePopupInfo = false;
            controller.AddEffect(go, first);
            controller.AddEffect(go, second);
            // Removing the first poison while the second is held must not apply the second anew.
            // Both were announced once (2), and Health ends at 98 without a further drop.
            controller.RemoveEffect(go, first);
            // Shut down before the asserts, so the cleared poison balance cannot reach other tests
            // even if an assert fails.
            EffectStackSystem.ShutDown();

            Assert.Equal(2, shown);
            Assert.Equal(98f, target.Health.Value);
        }

        [Fact]
        public void TwoPoisonsStackIntoAStrongPoison()
        {
            MainStats target = NewStats();
            EffectStackSystem.ShutDown();
            EffectsController controller = target.effectsController;
            var poisons = new List<Effect> { EffectsSystem.GetInstance().CreateEffect("Eff_Poison") };
            // The list is placed directly in ActiveEffects and grown in place later, so
            // GetStackEffect sees whatever it holds at each call.
            controller.ActiveEffects["Eff_Poison"] = poisons;

            // A single poison does not meet the condition, and the answer is an empty string, not
            // null.
            Assert.Equal(string.Empty, controller.EffectStackController.GetStackEffect("Eff_Poison"));
            poisons.Add(EffectsSystem.GetInstance().CreateEffect("Eff_Poison"));
            Assert.Equal("Eff_StrongPoison", controller.EffectStackController.GetStackEffect("Eff_Poison"));

            // Stacking consumes the ingredients: the Eff_Poison key is removed, not left with an
            // empty list.
            Assert.False(controller.ActiveEffects.ContainsKey("Eff_Poison"));

            // a stack of one poison on two bleedings takes both bleedings
            Dictionary<string, int> needs = EffectStackSystem.GetInstance().Balance["Eff_Poison"][0].quaredEffectIDS;
            // The required counts are edited in the live balance the controller reads. One poison
            // plus two bleedings now meets the condition.
            needs["Eff_Poison"] = 1;
            needs["Eff_Bleeding"] = 2;
            controller.ActiveEffects["Eff_Poison"] = new List<Effect> { EffectsSystem.GetInstance().CreateEffect("Eff_Poison") };
            controller.ActiveEffects["Eff_Bleeding"] = new List<Effect> { EffectsSystem.GetInstance().CreateEffect("Eff_Bleeding"), EffectsSystem.GetInstance().CreateEffect("Eff_Bleeding") };
            Assert.Equal("Eff_StrongPoison", controller.EffectStackController.GetStackEffect("Eff_Poison"));
            // Shut down before the last assert, so the edited counts do not reach later tests.
            EffectStackSystem.ShutDown();
            Assert.False(controller.ActiveEffects.ContainsKey("Eff_Bleeding"));
        }

        [Fact]
        public void QuestChainActivatesOnTheStartEventAndSurvivesASave()
        {
            NewStats();
            new GameObject("QuestPanel").AddComponent<QuestPanelUI>();
            QuestSystem quests = QuestSystem.GetInstance();

            // The kill arrives before any quest is active. It is remembered rather than lost, and
            // shows up in EarlyCompletedQuestList.
            quests.NotifyEvent(QuestDependency.DependencyType.Kill, "Wolf");
            // Start activates the tutorial chain and Collect completes the gather quest. The
            // research and craft events that follow come before their quests are active, so they
            // are recorded as early completions.
            quests.NotifyEvent(QuestDependency.DependencyType.Start, "Main_tutor");
            quests.NotifyEvent(QuestDependency.DependencyType.Collect, "tutorialResources");
            quests.NotifyEvent(QuestDependency.DependencyType.Research, "workshopLevel1");
            quests.NotifyEvent(QuestDependency.DependencyType.Craft, "Item:StoneAxe");
            // The state is dumped to bytes and both quest singletons are shut down. The asserts
            // below therefore read a fresh instance restored only from the save.
            byte[] save = SimpleBSON.Dump(quests.GetBsonData());
            QuestSystem.ShutDown();
            QuestParse.ShutDown();
            QuestSystem.GetInstance().SetBsonData(SimpleBSON.Load(save));
            // One frame runs after loading before the next event is sent.
            Game.Frames(1);
            QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Kill, "Wolf"); // its quest is done already

            BSONObject loaded = QuestSystem.GetInstance().GetBsonData();
            // The saved lists come back unchanged after the reload, and the repeated wolf kill
            // adds to none of them.
            Assert.Equal(new[] { "Quest:Tutorial:Gather" }, Strings(loaded["CompletedQuestList"]));
            Assert.Equal(new[] { "Quest:Tutorial:Shelter" }, Strings(loaded["ActivatedQuestList"]));
            Assert.Equal(new[] { "Quest:Hunt:Wolf", "Quest:Tutorial:Workshop", "Quest:Tutorial:Axe" }, Strings(loaded["EarlyCompletedQuestList"]));

            // the workshop and the axe made before the campfire was researched: their quests complete when they come
            QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Research, "shelterLevel1");
            // Once both early records are used, the active list holds only the quest that follows
            // them.
            QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Research, "campfire");
            Assert.Equal(new[] { "Quest:IRIS816Flight:TryToFind" }, Strings(QuestSystem.GetInstance().GetBsonData()["ActivatedQuestList"]));
        }

        [Fact]
        public void AQuestListWithCommentsAndDotTimersLoadsAndOneEventCompletesEveryQuestItMeets()
        {
            NewStats();
            new GameObject("QuestPanel").AddComponent<QuestPanelUI>();
            // {3} appears twice, inside an XML comment and as the type. Each completion dependency
            // is therefore preceded by a comment the parser must skip.
            const string quest = "<Quest id='{0}' timer='{1}'><activedependency><d type='Start' value='{2}'/></activedependency>"
                + "<completedependency><!-- {3} --><d type='{3}' value='{4}'/></completedependency></Quest>";
            // B completes on A's completion, which the same kill brings before C is checked
            WithData("Data/QuestList", "<Quests>" + string.Format(quest, "B", "0", "go", "CompleteQuest", "A") + string.Format(quest, "A", "0", "go", "Kill", "Wolf")
                + string.Format(quest, "C", "0", "go", "Kill", "Wolf") + string.Format(quest, "D", "1.5", "later", "Kill", "Wolf") + "</Quests>", () =>
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE a culture-sensitive parse would read D's timer "1.5" as 15. Parse
                // returns the quests in file order, so Last() is D.
                Assert.Equal(1.5f, new QuestParse().Parse().Last().timer);
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                // Start "go" activates A, B and C, while D waits for "later". The wolf kill
                // therefore completes A, B and C but leaves D, even though D also depends on a
                // wolf kill.
                QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Start, "go");
                QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Kill, "Wolf");
                Assert.Equal(new[] { "A", "B", "C" }, Strings(QuestSystem.GetInstance().GetBsonData()["CompletedQuestList"]));
            });
        }

        /// <summary>Runs the code with the data file at that Resources path holding the given text; then the file and the systems read from it come back.</summary>
        static void WithData(string path, string text, Action run)
        {
            // Reads the private static s_Cache of Resources by reflection and plants a TextAsset
            // under "text:" plus the path. If the field is absent, GetField gives null and this
            // line throws.
            var cache = (Dictionary<string, UnityEngine.Object>)typeof(Resources).GetField("s_Cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            cache["text:" + path] = new TextAsset(System.Text.Encoding.UTF8.GetBytes(text));
            try { run(); }
            finally
            {
                // The finally runs even when an assertion inside run fails, so the planted text
                // never outlives the call and the culture is reset. The systems that may have read
                // the text are then shut down, so their next GetInstance starts over.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                cache.Remove("text:" + path);
                QuestSystem.ShutDown();
                QuestParse.ShutDown();
                MiniWindow.DialogSystem.ShutDown();
            }
        }

        static IEnumerable<string> Strings(BSONValue array)
        {
            // The value must be a BSONArray or the cast throws; the strings are produced lazily,
            // when the result is enumerated.
            var list = (BSONArray)array;
            return Enumerable.Range(0, list.Count).Select(i => list[i].stringValue);
        }

        [Fact]
        public void SkillTreeOffersTheNextSkillAllowedByItsRequirementsAndShelterLevel()
        {
            MainStats stats = NewStats();
            SkillController.ShutDown();
            SkillController skills = SkillController.GetInstance();

            // Adding shelterLevel1 is what raises ShelterLevel to 1, as the first assert shows.
            stats.AddSkill("shelterLevel1");
            stats.AddSkill("workshopLevel1");
            stats.AddSkill("bowcraft");

            Assert.Equal(1, skills.ShelterLevel);
            Assert.Equal("campfire", skills.CheckAvailableSkill(stats, "cat_survival").id);
            Assert.Equal("shelterLevel2", skills.CheckAvailableSkill(stats, "cat_shelterUpgrade").id);
            // Weapons offer nothing at shelter level 1 even with bowcraft. Setting ShelterLevel to
            // 2 directly, with no skill added, makes poisonArrows available.
            Assert.Null(skills.CheckAvailableSkill(stats, "cat_weapons"));
            skills.ShelterLevel = 2;
            Assert.Equal("poisonArrows", skills.CheckAvailableSkill(stats, "cat_weapons").id);
        }

        [Fact]
        public void DiariesAreKnownByTheirPage()
        {
            Diary.System.ShutDown();

            // Page 1's text ids, compared in order.
            Assert.Equal(new[] { "Diary:1_0", "Diary:1_1" }, Diary.System.GetInstance().GetProperties(1).texts);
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
                // Reads every Text under the dialog on each call, so it reflects the page
                // currently shown.
                Func<string[]> texts = () => dialog.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

                // The page text and a page counter. After 80 frames the window shows the second
                // page, and after 80 more it has been destroyed.
                Assert.Equal(new[] { "Somebody lived here.", "1/2" }, texts());
                Game.Frames(80);
                Assert.Equal(new[] { "Maybe they left something useful.", "2/2" }, texts());
                Game.Frames(80);
                Assert.Null(UnityEngine.Object.FindObjectOfType<MiniWindow.Dialog>());
                // The planted list has comments at two levels, which must pass without a warning;
                // the only warning expected is for the unknown voice attribute. The dialog system
                // is rebuilt inside WithData so it reads the planted file.
                Assert.Equal(new[] { "Unknown attribute: voice" }, Game.Errors(() => WithData("Data/Dialogs",
                    "<dialog_list><!-- a --><dialog id='2'><!-- b --><page id='0' text='Dialog:1_0' voice='Dialog:1_0'/></dialog></dialog_list>", () => { MiniWindow.DialogSystem.ShutDown(); MiniWindow.DialogSystem.GetInstance(); }), LogType.Warning));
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
            try
            {
                QuestRegion region = null;
                // Building StartRegion on an 8 by 8 world must log no errors at all.
                Assert.Empty(Game.Errors(() => region = new QuestRegion(WorldRegionSystem.GetInstance().GetRegionData("StartRegion"), new GameWorld(8, 8))));

                Assert.Equal("Quest:Tutorial:Gather", region.questId);
                // Tiles are indexed in the region's order, and the Forest tile at index 1 has
                // scene objects.
                Assert.Equal(new[] { "StartCamp", "Forest", "Meadow" }, Enumerable.Range(0, 3).Select(i => region[i].Id));
                Assert.NotEmpty(region[1].objectsData.Keys);
                // Unknown ids give null and log one error each, in the order of the calls.
                Assert.Equal(new[] { "Cannot parse tile: Swamp", "Cannot find prefab: Swamp01" }, Game.Errors(() =>
                {
                    Assert.Null(WorldTileSystem.GetInstance().GetData("Swamp"));
                    Assert.Null(WorldEnvironmentSystem.GetInstance().GetPrefabObject("Swamp01"));
                }));
            }
            finally
            {
                // Their prefabs die with the engine: later tests load them anew.
                WorldTileSystem.ShutDown();
                WorldEnvironmentSystem.ShutDown();
            }
        }

        [Fact]
        public void ARegionWithAFixedDirectionIsPastedSoAndKeepsOthersOffOnEverySide()
        {
            Game.Start();
            try
            {
                var world = new GameWorld(9, 9);
                // The region has one tile, Forest, at offset (1,0). It keeps 2 cells from regions
                // of its own type and 1 from others, and fixes its direction to Up.
                var region = new Region(new JSONObject("{\"id\":\"Camp\",\"type\":\"Simple\",\"pos\":{\"x\":0,\"y\":0},\"DistanceBetweenOtherType\":1,"
                    + "\"DistanceBetweenEqualType\":2,\"Direction\":\"Up\",\"tiles\":[{\"id\":\"Forest\",\"pos\":{\"x\":1,\"y\":0}}]}"), world);
                // Pasting at (4,4) must succeed and must leave the fixed direction unchanged.
                Assert.True(region.Paste(new Vector2i(4, 4)));
                Assert.Equal(Region.Direction.Up, region.direction);
                Vector2i at = region[0].Pos;
                // The cells two steps along +x and +y from the first tile carry the region's type
                // mark, matching the equal-type distance of 2.
                Assert.Equal(new[] { Region.RegionType.Simple, Region.RegionType.Simple }, new[] { world.GetMark(at.x + 2, at.y), world.GetMark(at.x, at.y + 2) });
            }
            finally { WorldTileSystem.ShutDown(); WorldEnvironmentSystem.ShutDown(); }
        }

        [Fact]
        public void EveryIdTheDataNamesResolves()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var missing = new List<string>();
            try
            {
                // Game.Errors collects errors logged during the run, such as the tile and prefab
                // lookups' reports. They are added to missing after the explicit checks.
                missing.AddRange(Game.Errors(() =>
                {
                    ItemSystem items = ItemSystem.GetInstance();
                    // GetBalance throws KeyNotFoundException for an unknown effect id, and that is
                    // turned into false.
                    Func<string, bool> isEffect = id => { try { EffectsSystem.GetInstance().GetBalance(id); return true; } catch (KeyNotFoundException) { return false; } };
                    Action<bool, string> need = (ok, what) => { if (!ok) missing.Add(what); };
                    Action<string, string> item = (id, where) => need(items.IsThereItemToList(id), where + " names item " + id);
                    Action<string, string> effect = (id, where) => need(isEffect(id), where + " names effect " + id);
                    List<Quest> quests = new QuestParse().Parse();
                    Dictionary<string, SkillInfo> skills = SkillController.GetInstance().SkillList;
                    Dictionary<string, JSONObject> balance = SceneObjectSystem.GetInstance().GetData;

                    foreach (string id in Ids("ItemList", "Item"))
                    {
                        // Fewer effects on the created item than its balance names means one of
                        // them could not be built.
                        need(items.CreateObject(id).EffectList.Count == items.GetBalance(id).effects.Count, id + " has an effect that fails");
                        // An empty parentId means no parent; any other value must be a known item.
                        if (items.GetBalance(id).parentId != string.Empty) item(items.GetBalance(id).parentId, id);
                    }
                    // Each recipe's parts and its own result item must all be known items.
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
                        // MiningResName is stored without the Item: prefix, so the prefix is added
                        // before the lookup.
                        if (actor.Value.HasField("MiningResName")) item("Item:" + actor.Value["MiningResName"].str, actor.Key);
                    }
                    // Covers each stack's ingredients, its result and the effect id it is keyed
                    // by.
                    foreach (KeyValuePair<string, List<EffectStackSystem.StackCondition>> stack in EffectStackSystem.GetInstance().Balance)
                        foreach (EffectStackSystem.StackCondition condition in stack.Value)
                            foreach (string id in condition.quaredEffectIDS.Keys.Append(condition.resultEffectID).Append(stack.Key)) effect(id, "stack");
                    foreach (SkillInfo skill in skills.Values)
                    {
                        // An empty ReqSkill means the skill has no requirement.
                        need(skill.ReqSkill == string.Empty || skills.ContainsKey(skill.ReqSkill), skill.id + " requires " + skill.ReqSkill);
                        foreach (KeyValuePair<string, object> unlock in skill.Effects)
                        {
                            // Unlock keys starting with Item name items. Keys starting with drop
                            // carry an effect id in their value, without the Eff_ prefix.
                            if (unlock.Key.StartsWith("Item")) item(unlock.Key, skill.id);
                            if (unlock.Key.StartsWith("drop")) effect("Eff_" + unlock.Value, skill.id);
                        }
                    }
                    foreach (Quest quest in quests)
                        foreach (QuestDependency d in quest.ActivationDependency.Concat(quest.CompleteDependency))
                        {
                            string where = quest.Id + " " + d.Type;
                            // Only these four dependency types are checked; Start, Collect and any
                            // other type pass unchecked.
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
                        // House ids are parsed as integers, so a non-numeric id throws
                        // FormatException and fails the test.
                        House.HouseSystem.HouseParameter house = House.HouseSystem.GetInstance().GetHouseParameters(int.Parse(id));
                        foreach (string e in house.EffectsId) effect(e, "house " + id);
                        foreach (House.HouseSystem.HouseQuest q in house.Quests) need(quests.Any(x => x.Id == q.Id), "house " + id + " names quest " + q.Id);
                        foreach (House.HouseSystem.HouseItem i in house.Stages.SelectMany(s => s.Items)) item(i.Id, "house " + id);
                    }
                    foreach (KeyValuePair<string, JSONObject> region in WorldRegionSystem.GetInstance().GetData())
                    {
                        // questId is optional on a region; its tiles are not.
                        if (region.Value.HasField("questId")) need(quests.Any(q => q.Id == region.Value["questId"].str), region.Key + " names quest");
                        foreach (JSONObject tile in region.Value["tiles"].list)
                            need(WorldTileSystem.GetInstance().GetData(tile["id"].str) != null, region.Key + " names tile " + tile["id"].str);
                    }
                    // A missing prefab shows up only as a logged error captured by Game.Errors, as
                    // the Swamp01 case above shows.
                    foreach (TextAsset tile in Resources.LoadAll<TextAsset>("Data/WorldGeneration/Tiles/Bson"))
                    {
                        BSONObject objects = (BSONObject)WorldTileSystem.GetInstance().GetData(tile.name)["WorldObjects"];
                        foreach (string name in objects.Keys) WorldEnvironmentSystem.GetInstance().GetPrefabObject(objects[name]["PrefabID"].stringValue);
                    }
                }));
            }
            finally
            {
                // Their prefabs die with the engine: later tests load them anew.
                WorldTileSystem.ShutDown();
                WorldEnvironmentSystem.ShutDown();
            }

            // Asserted after the finally, so the systems are shut down even when references are
            // missing, and the failure lists every broken reference at once.
            Assert.Empty(missing);
        }
    }
}

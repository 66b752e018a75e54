/*
 * Plays the single-player world after the player has stood up. Covered are mining and tile
 * reloads, wolves and hares, critical hits, arrows, cursors, torch wear, rolling and eating,
 * thrown items, armour and stuns, the house and its quests, saving, the secret room, traps, broken
 * object records, the prefab and pool tools, and the night. The local StartStanding stores the
 * engine's error count in the static s_Errors, and many tests end by asserting it unchanged. A
 * test must therefore call StartStanding before such an assert. Equip, Count, Quests, Mine,
 * Nearest and Bitten wrap the Game helpers and the host program's input commands shared by the
 * tests.
 */
using System.Linq;
using UnityEngine;
using WorldGeneration;
using Xunit;

namespace Tests
{
    /// <summary>The world after the player stands up: mining, creatures, world items, equipment, builds, the house, time of day.</summary>
    public class WorldTests
    {
        /// <summary>
        /// Error baseline written by StartStanding. It is static, so it always holds the value from
        /// the latest call.
        /// </summary>
        static int s_Errors;

        static GameObject StartStanding()
        {
            GameObject player = Game.StartStanding();
            s_Errors = Engine.errorCount;
            return player;
        }

        /// <summary>The item into the third hotbar slot, selected and used (worn or held).</summary>
        static void Equip(GameObject player, string itemId)
        {
            player.GetComponent<PlayerInventory>().AddItem(itemId, 1);
            // Alpha3 selects the slot and F uses what is in it.
            Host.Program.Run("press Alpha3");
            Host.Program.Run("press F");
        }

        static int Count(GameObject player, string itemId) { return player.GetComponent<PlayerInventory>().GetItemCount(itemId); }

        static string[] Quests(string list)
        {
            // The named entry of the quest system's data is read as an array and turned into its
            // strings; the tests use CompletedQuestList and ActivatedQuestList.
            var quests = (Bson.BSONArray)Singleton<QuestSystem>.GetInstance().GetBsonData()[list];
            return Enumerable.Range(0, quests.Count).Select(i => quests[i].stringValue).ToArray();
        }

        /// <summary>Stands the player just south of a mining node, facing it, and swings (until it falls).</summary>
        static void Mine(GameObject player, MiningLogic node, int swings = 25)
        {
            player.transform.position = node.transform.position - new Vector3(0f, 0f, 1.3f);
            // Thirty-five frames pass after the move, before any swing.
            Game.Frames(35);
            // Stops early once the node is dead. With swings at 0 it only places the player.
            for (int i = 0; i < swings && !node.IsDead; i++) Game.Swing(node.transform.position + Vector3.up);
        }

        static MiningLogic Nearest(GameObject player, string actorId)
        {
            // Only living nodes with the given actor ID qualify.
            return Game.Nearest<MiningLogic>(player, m => m.ActorID == actorId && !m.IsDead);
        }

        [Fact]
        public void HittingAStoneGivesStoneAndFellsItAndTreesGiveWoodForTheGatherQuest()
        {
            GameObject player = StartStanding();
            MiningLogic stone = Nearest(player, "Stone");
            TileSeed tile = stone.tileSeed;
            // Zero swings: the player is only placed south of the stone.
            Mine(player, stone, 0);
            Game.Aim(stone.transform.position + Vector3.up);
            Host.Program.Run("press Mouse0");
            Game.Frames(10);
            // A PunchEffect exists ten frames after the click.
            PunchEffect[] punches = Object.FindObjectsOfType<PunchEffect>();
            Assert.NotEmpty(punches);
            Game.Frames(10);
            float health = stone.Stat.Health.Value;
            string name = stone.name;
            // One blow leaves the stone at 32 to 36 health and gives the player 3 or 4 stone.
            Assert.InRange(health, 32f, 36f);
            Assert.InRange(Count(player, "Item:Stone"), 3, 4);
            for (int i = 0; i < 2; i++)
            {
                // its tile hidden and shown again: the node comes back as it was left
                Vector3 at = player.transform.position;
                // Two hundred units is four tiles away. Two hundred frames there and back,
                // repeated twice, unload and reload the stone's tile.
                player.transform.position = at + new Vector3(200f, 0f, 0f);
                Game.Frames(200);
                player.transform.position = at;
                Game.Frames(200);
            }
            // The stone is looked up again by name among active nodes, since the object shown
            // after the reload need not be the same one.
            stone = Object.FindObjectsOfType<MiningLogic>().Single(m => m.name == name && m.gameObject.activeInHierarchy);
            // The reloaded stone keeps the exact health it was left with.
            Assert.Equal(health, stone.Stat.Health.Value);
            Mine(player, stone);
            Assert.True(stone.IsDead);
            Game.Frames(200);
            // Two hundred frames after falling, the stone is deactivated and its record is gone
            // from its tile's data.
            Assert.False(stone.gameObject.activeSelf);
            Assert.False(tile.objectsData.ContainsKey(stone.name));

            // a second blow while the tree still wobbles from the first: it ends standing as it stood
            MiningLogic tree = Nearest(player, "Tree");
            Quaternion upright = tree.transform.localRotation;
            // Two attack messages of damage "1" are sent one frame apart, the second while the
            // tree still moves from the first.
            for (int i = 0; i < 2; i++, Game.Frames(1)) tree.Communication.ReceiveCommand(new Message(AttackMessageSystem.MessageName, "1", player.GetComponent<PlayerLogic>(), tree));
            Game.Frames(20);
            // Twenty frames later the tree's up direction is within 0.0001 of where it was.
            Assert.InRange(Vector3.Distance(upright * Vector3.up, tree.transform.localRotation * Vector3.up), 0f, 0.0001f);

            // Mines up to four trees, stopping at 15 wood. That completes the gather quest, and by
            // then no punch effect is active.
            for (int i = 0; i < 4 && Count(player, "Item:Wood") < 15; i++) Mine(player, Nearest(player, "Tree"));
            Assert.True(Count(player, "Item:Wood") >= 15);
            Assert.Contains("Quest:Tutorial:Gather", Quests("CompletedQuestList"));
            Assert.DoesNotContain(punches, p => p.gameObject.activeSelf);
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        /// <summary>The player stands still 4.3 units from the wolf den's nearest wolf (off its path grid's nodes), until it has come and bitten him.</summary>
        static CreatureLogic Bitten(GameObject player)
        {
            Game.GoTo(player, "WolfDen", Vector3.zero);
            CreatureLogic wolf = Game.Nearest<WolfLogic>(player);
            // The wolf is placed 4.3 units along x from the player.
            player.transform.position = wolf.transform.position + new Vector3(4.3f, 0f, 0f);
            Stat health = player.GetComponent<PlayerStats>().Health;
            float before = health.Value;
            // Waits in steps of 5 frames, at most 60 steps, until health has fallen by more than
            // 1.
            for (int i = 0; i < 60 && health.Value >= before - 1f; i++) Game.Frames(5);
            Assert.True(health.Value < before - 1f);
            Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) < 3f);
            return wolf;
        }

        [Fact]
        public void AWolfSeesThePlayerChasesAndBitesAndDiesToAnAxeDroppingItsLoot()
        {
            GameObject player = StartStanding();
            Equip(player, "Item:StoneAxe");
            // The axe sits in the weapon slot, and an AttackSender hangs under its StoneAxe clone.
            Assert.Equal("Item:StoneAxe", player.GetComponent<PlayerEquipment>().GetItemObject(ItemSystem.ItemType.Weapon).Id);
            Assert.NotNull(player.GetComponentsInChildren<AttackSender>().FirstOrDefault(s => s.transform.parent.name == "StoneAxe(Clone)"));
            ItemObject axe = player.GetComponent<PlayerEquipment>().GetItemObject(ItemSystem.ItemType.Weapon);

            CreatureLogic wolf = Bitten(player);
            TileSeed den = wolf.tileSeed;

            Game.Swing(wolf.transform.position + Vector3.up * 0.5f);
            // One swing leaves the wolf between 28 and 52 health, and the axe's durability reads
            // 59.
            Assert.InRange(wolf.Stat.Health.Value, 28f, 52f);
            Assert.Equal(59f, axe.Durability);
            for (int i = 0; i < 30 && !wolf.IsDead; i++)
            {
                // a wounded wolf runs away: the player catches up with it when it stops
                if (Vector3.Distance(wolf.transform.position, player.transform.position) > 2.2f)
                {
                    for (int j = 0; j < 20 && wolf.aiBase.CurrentState == AIBase.StateList.Escape; j++) Game.Frames(10);
                    player.transform.position = wolf.transform.position + (player.transform.position - wolf.transform.position).normalized * 1.8f;
                    Game.Frames(32);
                }
                Game.Swing(wolf.transform.position + Vector3.up * 0.5f);
            }
            Assert.True(wolf.IsDead);
            // The dead wolf's record is gone from its den tile.
            Assert.False(den.objectsData.ContainsKey(wolf.name));
            float wear = axe.Durability, remains = wolf.Stat.Health.Value;
            Game.Swing(wolf.transform.position + Vector3.up * 0.5f);
            // A swing at the body costs the axe no durability and the body no health.
            Assert.Equal(wear, axe.Durability);
            Assert.Equal(remains, wolf.Stat.Health.Value);
            Game.Frames(30);
            string[] loot = Object.FindObjectsOfType<ThrowItemController>().Where(t => t.gameObject.activeInHierarchy
                && Vector3.Distance(t.transform.position, wolf.transform.position) < 5f).Select(t => t.GetData()["Item"].stringValue).ToArray();
            Assert.Contains("Item:Leather", loot);
            Assert.Contains("Item:RawMeat", loot);
        }

        [Fact]
        public void AHitIsCriticalByTheCritChanceAndTwiceAsOftenFromBehind()
        {
            GameObject player = StartStanding();
            CreatureLogic target = Object.FindObjectsOfType<CreatureLogic>().First();
            // With identity rotation the target faces +z, so a player at -z is behind it.
            target.transform.rotation = Quaternion.identity;
            var attack = new AttackMessageSystem(player.GetComponent<PlayerLogic>());
            System.Func<Vector3, int> crits = side =>
            {
                player.transform.position = target.transform.position + side;
                // Places the player on the given side and counts critical hits among 200 generated
                // attack messages.
                return Enumerable.Range(0, 200).Count(i => ((AttackMessage)attack.GetGeneratedMessage(target)).IsCrit);
            };
            Stat chance = player.GetComponent<PlayerStats>().CritChance;
            chance.Value = 0f;
            // A chance of 0 gives no critical hit even from behind.
            Assert.Equal(0, crits(-Vector3.forward));
            chance.Value = 50f;
            // A chance of 50 doubled from behind gives 100 percent: all 200 are critical.
            Assert.Equal(200, crits(-Vector3.forward));
            // From the front, 50 percent of 200 should give about 100; anything from 70 to 130
            // passes.
            Assert.InRange(crits(Vector3.forward), 70, 130);
        }

        [Fact]
        public void AnArrowShotWithTheRightButtonHeldHitsTheAimedWolfNotTheOneBesideIt()
        {
            GameObject player = StartStanding();
            Equip(player, "Item:Bow");
            player.GetComponent<PlayerInventory>().AddItem("Item:Arrow", 5);
            Host.Program.Run("press Alpha3");
            Game.GoTo(player, "WolfDen", Vector3.zero);
            WolfLogic[] wolves = Object.FindObjectsOfType<WolfLogic>().OrderBy(w => Vector3.Distance(w.transform.position, player.transform.position)).Take(2).ToArray();
            // The two wolves nearest the player are placed 5 units ahead of him, the second also 2
            // units to the side.
            wolves[0].transform.position = player.transform.position + new Vector3(0f, 0f, 5f);
            wolves[1].transform.position = player.transform.position + new Vector3(2f, 0f, 5f);
            // Waits in steps of 5 frames, at most 60 steps, until the first wolf has come within
            // 2.5 units.
            for (int i = 0; i < 60 && Vector3.Distance(wolves[0].transform.position, player.transform.position) > 2.5f; i++) Game.Frames(5);

            // The right button is held down through the left click, which shoots.
            Host.Program.Run("down Mouse1");
            Vector3 wolf = wolves[0].transform.position;
            Game.Aim(wolf + (wolf - player.transform.position).normalized * 2f); // the arrow falls towards the ground point aimed at
            Host.Program.Run("press Mouse0");
            Host.Program.Run("up Mouse1");
            Game.Frames(30);
            // One shot uses one of the five arrows. Only the aimed wolf is hurt, below 60, while
            // the other stays at 60.
            Assert.Equal(4, Count(player, "Item:Arrow"));
            Assert.True(wolves[0].Stat.Health.Value < 60f);
            Assert.Equal(60f, wolves[1].Stat.Health.Value);
        }

        [Fact]
        public void TheCursorNamesWhatThePointerIsOver()
        {
            GameObject player = StartStanding();
            Game.GoTo(player, "WolfDen", Vector3.zero);
            MiningLogic stone = Nearest(player, "Stone"), tree = Nearest(player, "Tree");
            CreatureLogic wolf = Object.FindObjectsOfType<WolfLogic>().First();
            // The stone is 3 units north of the player, the wolf 3 west and the tree 3 east.
            player.transform.position = stone.transform.position - new Vector3(0f, 0f, 3f);
            wolf.transform.position = player.transform.position + new Vector3(-3f, 0f, 0f);
            tree.transform.position = player.transform.position + new Vector3(3f, 0f, 0f);
            Game.Frames(35);
            var names = new System.Collections.Generic.List<string>();
            // Aims at each target and then at the player himself, recording the cursor shown after
            // ten frames.
            foreach (Vector3 at in new[] { stone.transform.position, tree.transform.position, wolf.transform.position, player.transform.position })
            {
                Game.Aim(at + Vector3.up * 0.5f);
                Game.Frames(10);
                names.Add(Cursor.current.name);
            }
            Assert.Equal(new[] { "cursorMiningStone", "cursorMiningWood", "cursorAttack", "cursorDefault" }, names);

            // a disabled selector leaves the cursor alone until it is enabled again
            SelecterController selector = Object.FindObjectOfType<SelecterController>();
            // With the selector disabled, aiming at the tree keeps the default cursor. Re-enabling
            // it brings the wood-mining cursor without a new aim.
            selector.enabled = false;
            Game.Aim(tree.transform.position + Vector3.up * 0.5f);
            Game.Frames(10);
            Assert.Equal("cursorDefault", Cursor.current.name);
            selector.enabled = true;
            Game.Frames(10);
            Assert.Equal("cursorMiningWood", Cursor.current.name);
        }

        [Fact]
        public void AHeldTorchWearsOutAndBreaks()
        {
            GameObject player = StartStanding();
            var equipment = player.GetComponent<PlayerEquipment>();
            Equip(player, "Item:Torch");
            ItemObject torch = equipment.GetItemObject(ItemSystem.ItemType.Weapon);
            float start = torch.Durability;
            Game.Frames(65);
            // Sixty-five frames of holding the torch take 2 durability.
            Assert.Equal(start - 2, torch.Durability);

            // At 2 durability the next 65 frames use it up: the weapon slot empties and a popup
            // text starting with TORCH shows.
            torch.Durability = 2;
            Game.Frames(65);
            Assert.Null(equipment.GetItemObject(ItemSystem.ItemType.Weapon));
            Assert.Contains(Object.FindObjectsOfType<PopUpWorldTextController>(), p => p.GetComponentInChildren<UnityEngine.UI.Text>().text.StartsWith("TORCH"));
        }

        [Fact]
        public void EatingDuringARollWaitsForTheRollsEnd()
        {
            GameObject player = StartStanding();
            // Dodging is enabled, so Space rolls. The berries are selected and eaten with F during
            // the roll.
            player.GetComponent<ControlController>().canDodge = true;
            Host.Program.Run("press Alpha2");
            Host.Program.Run("press Space");
            Host.Program.Run("press F");
            Game.Frames(30);
            // Thirty frames later two berries are left.
            Assert.Equal(2, Count(player, "Item:Berries"));
            Vector3 after = player.transform.position;
            Game.Frames(30);
            // The player stays put for the next 30 frames.
            Assert.Equal(after, player.transform.position);
        }

        [Fact]
        public void AHareRunsFromThePlayer()
        {
            GameObject player = StartStanding();
            CreatureLogic hare = Game.Nearest<CreatureLogic>(player, c => c.ActorID == "Hare");
            // The hare is 15 units from the player, and sixty frames let its AI run.
            player.transform.position = hare.transform.position + new Vector3(15f, 0f, 0f);
            Game.Frames(60);
            // a tree leaves its sight while it sees no one: no player lost, nothing to end
            Vector3 home = hare.transform.position;
            hare.transform.position = Nearest(player, "Tree").transform.position + new Vector3(3f, 0f, 0f);
            Game.Frames(2);
            hare.transform.position = home;
            Game.Frames(2);
            // At 5 units the hare switches to the Escape state within five frames.
            player.transform.position = hare.transform.position + new Vector3(5f, 0f, 0f);
            Game.Frames(5);
            Assert.Equal(AIBase.StateList.Escape, hare.aiBase.CurrentState);
            // Over 300 frames the hare never hunts, and it ends more than 6 units away.
            for (int i = 0; i < 30; i++)
            {
                Game.Frames(10);
                Assert.NotEqual(AIBase.StateList.Hunting, hare.aiBase.CurrentState);
            }
            Assert.True(Vector3.Distance(hare.transform.position, player.transform.position) > 6f);
        }

        [Fact]
        public void ACreatureThatRunsIntoATileNotShownIsRecordedWhereItStoodAndIsThereWhenTheTileIsShown()
        {
            GameObject player = StartStanding();
            CreatureLogic hare = Game.Nearest<CreatureLogic>(player, c => c.ActorID == "Hare");
            // near the player its AI is on
            hare.transform.position = player.transform.position + new Vector3(10f, 0f, 0f);
            Game.Frames(40);
            // the tile beside the player's, turned a half turn, is not shown: the hare runs into it
            TileSeed hidden = AdapterWorldManager.GetInstance().gameWorld[19, 19];
            // Cell (19, 19) has no world tile and is turned Left.
            Assert.Null(hidden.worldTile);
            Assert.Equal(Region.Direction.Left, hidden.direction);
            // The spot lies inside cell (19, 19), which spans 950 to 1000 on both axes.
            Vector3 spot = new Vector3(998f, 0f, 995f);
            string name = hare.name;
            hare.transform.position = spot;
            Game.Frames(1);
            // in the tile's own frame, about its centre (975, 975) and turned back
            Assert.True(Vector3.Distance(new Vector3(-23f, 0f, -20f), Bson.BSONTemplates.ToVector3(hidden.objectsData[name]["Transform"]["Position"])) < 0.01f);

            // The player goes 20 units south-west of the spot, inside the hidden tile. The test
            // waits up to 60 frames for the hare to appear by name.
            player.transform.position = spot + new Vector3(-20f, 0f, -20f);
            for (int i = 0; i < 60 && GameObject.Find(name) == null; i++) Game.Frames(1);
            // The hare shown is the tile's pooled object under that name, within 0.5 units of
            // where it was recorded.
            Assert.Same(GameObject.Find(name), hidden.worldTile.GetPoolObject(name).gameObject);
            Assert.True(Vector3.Distance(spot, GameObject.Find(name).transform.position) < 0.5f);
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        [Fact]
        public void AThrownItemFliesLandsAndIsPickedUpByClickingIt()
        {
            GameObject player = StartStanding();
            Game.Aim(player.transform.position + new Vector3(0f, 0f, 5f));
            // Holding the right button for 10 throws a stick toward the aim. One stick is left
            // afterwards, and exactly one thrown item is active.
            Host.Program.Run("hold Mouse1 10");
            Game.Frames(30);
            Assert.Equal(1, Count(player, "Item:Stick"));
            ThrowItemController stick = Object.FindObjectsOfType<ThrowItemController>().Single(t => t.gameObject.activeInHierarchy);
            // The stick lands more than 1 unit north of the player, and after 60 more frames its
            // height lies between −0.1 and 0.5.
            Assert.True(stick.transform.position.z > player.transform.position.z + 1f);
            Game.Frames(60);
            Assert.InRange(stick.transform.position.y, -0.1f, 0.5f);

            // The player is aimed at the stick, walks toward it, is aimed again and clicks. This
            // brings him back to two sticks and deactivates the thrown one.
            Game.Aim(stick.transform.position);
            Host.Program.Run("hold W 15");
            Game.Aim(stick.transform.position);
            Host.Program.Run("press Mouse0");
            Game.Frames(5);
            Assert.Equal(2, Count(player, "Item:Stick"));
            Assert.False(stick.gameObject.activeInHierarchy);

            // a bow shot with the right button held, from an empty slot: nothing to shoot
            player.GetComponent<PlayerInventory>().AddItem("Item:Bow", 1);
            Host.Program.Run("press Alpha3");
            Host.Program.Run("press F");
            // The right button is held directly for two frames before the click, with the bow
            // selected.
            Input.SetKey(KeyCode.Mouse1, true);
            Game.Frames(2);
            Host.Program.Run("press Mouse0");
            Input.SetKey(KeyCode.Mouse1, false);
            Game.Frames(20);
            // Shooting without arrows logs no error.
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        [Fact]
        public void ArmourIsDressedOnTheSkeletonAndAStunShowsItsAura()
        {
            GameObject player = StartStanding();
            var equipment = player.GetComponent<PlayerEquipment>();
            Equip(player, "Item:LeatherJacket");
            ItemObject worn = equipment.GetItemObject(ItemSystem.ItemType.Body);
            Assert.Equal("Item:LeatherJacket", worn.Id);
            float durability = worn.Durability;
            // Twenty-eight points of damage from the player himself wear the jacket.
            player.GetComponent<PlayerLogic>().GetDamage(player.GetComponent<PlayerLogic>(), 28f, ItemSystem.WeaponType.NONE);
            Assert.True(worn.Durability < durability); // body armour wears by its damage resistance
            var jacket = player.GetComponentsInChildren<SkinnedMeshRenderer>().Single();
            // The jacket is the only skinned mesh on the player, bound to the bones Spine, arm1
            // and arm2 in that order.
            Assert.Equal(new[] { "Spine", "arm1", "arm2" }, jacket.bones.Select(b => b.name).ToArray());
            player.GetComponent<PlayerInventory>().AddItem("Item:LeatherHat", 1);
            // F uses the hat from the slot that is still selected, putting it on the head.
            Host.Program.Run("press F");
            Assert.Equal("Item:LeatherHat", equipment.GetItemObject(ItemSystem.ItemType.Head).Id);

            // A one-second stun with the aura prefab shows the aura at once, and after 40 frames
            // it is gone.
            player.GetComponent<ControlController>().Stun(1f, "Prefabs/Effects/StunAura");
            Assert.NotNull(player.GetComponentInChildren<SetIEffectOverHead>());
            Game.Frames(40);
            Assert.Null(player.GetComponentInChildren<SetIEffectOverHead>());
            Assert.Equal(s_Errors, Engine.errorCount);

            // hunger and cold icons show when the stat runs low, like health's
            Stat hunger = player.GetComponent<PlayerStats>().GetStat("Hunger");
            // The second state icon reacts to Hunger at once, without waiting a frame: it shows at
            // 5 and hides at 90.
            GameObject hungry = player.GetComponentInChildren<CriticalStateScript>().States[1];
            hunger.Value = 5f;
            Assert.True(hungry.activeSelf);
            hunger.Value = 90f;
            Assert.False(hungry.activeSelf);

            // a worn jacket keeps no hunting wolf from its bite
            durability = worn.Durability;
            // The wolf's bite lowers the jacket's durability.
            Bitten(player);
            Assert.True(worn.Durability < durability);
        }

        [Fact]
        public void EnteringTheHouseStartsItsQuestTheDoorOpensAndTheCupboardFinishesIt()
        {
            GameObject player = StartStanding();
            Game.GoTo(player, "HouseTile", new Vector3(0f, 0f, -8f)); // the door 4 units up-screen
            var house = Object.FindObjectOfType<House.HouseObject>();
            var door = house.GetComponentInChildren<House.Door>();

            // A swing opens the door within thirty frames.
            Game.Swing(door.transform.position + Vector3.up);
            Game.Frames(30);
            Assert.True(door.isOpened);
            Game.Aim(house.transform.position);
            // Walking toward the house's position for 60 enters it.
            Host.Program.Run("hold W 60");
            // Entering activates the explore quest, shows the mind text, marks the first stage
            // viewed, and adds exactly one in-house effect entry.
            Assert.Contains("Quest:House:Explore", Quests("ActivatedQuestList"));
            Assert.Equal("A HOUSE! MAYBE THERE IS FOOD INSIDE.", Object.FindObjectOfType<MindClasses.MindWindow>().GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.True(house.GetComponentsInChildren<House.HouseStage>().First().isViewed);
            EffectsController effects = player.GetComponent<PlayerStats>().effectsController;
            Assert.Single(effects.ActiveEffects["Eff_In_House"]);

            // Swinging at the QuestUsable completes the quest.
            Game.Swing(house.GetComponentInChildren<QuestUsable>().transform.position);
            Assert.Contains("Quest:House:Explore", Quests("CompletedQuestList"));
            // Walking back out for 90 un-views the first stage and removes the in-house effect.
            Host.Program.Run("hold S 90");
            Assert.False(house.GetComponentsInChildren<House.HouseStage>().First().isViewed);
            Assert.False(effects.ActiveEffects.ContainsKey("Eff_In_House"));
        }

        [Fact]
        public void AnOpenedDoorAndThePlaneTailsQuestTileSurviveASave()
        {
            GameObject player = StartStanding();
            Game.GoTo(player, "HouseTile", new Vector3(0f, 0f, -7.5f));
            Game.Swing(Object.FindObjectOfType<House.Door>().transform.position + Vector3.up);
            Game.Frames(30);

            // SaveAndContinue yields the reloaded player, whose game object replaces the old
            // reference.
            player = Game.SaveAndContinue().gameObject;
            // After the reload exactly one door is active. It is still open, with its first child
            // turned 90 degrees in yaw, compared to one decimal.
            var door = Object.FindObjectsOfType<House.Door>().Single(d => d.gameObject.activeInHierarchy);
            Assert.True(door.isOpened);
            Assert.Equal(90f, door.transform.GetChild(0).localEulerAngles.y, 1);

            Game.GoTo(player, "PlaneTail", Vector3.zero);
            // Reaching the PlaneTail tile after the reload completes its quest.
            Assert.Contains("Quest:IRIS816Flight:TryToFind", Quests("CompletedQuestList"));
        }

        [Fact]
        public void TheSecretRoomsConsoleFlickersTheRoomHidesTheHudAndBringsTheEndScreen()
        {
            GameObject player = StartStanding();
            Game.GoTo(player, "HouseTile", new Vector3(0f, 0f, -7.5f));
            var console = Object.FindObjectOfType<EmissionMaterialBlink>();
            // The materials are read before the console is used, so their emission can be checked
            // afterwards.
            Material[] screens = console.GetComponent<Renderer>().sharedMaterials;
            // The player stands 2 units south of the console.
            player.transform.position = console.transform.position - new Vector3(0f, 0f, 2f);
            Game.Frames(10);

            Game.Swing(console.transform.position);
            // Right after the use, every light under the console's parent is at intensity 1.
            Assert.All(console.transform.parent.GetComponentsInChildren<Light>(), lamp => Assert.Equal(1f, lamp.intensity));
            Game.Frames(20);
            // Twenty frames later the HUD's first child is hidden and at least one screen material
            // emits a color other than black.
            Assert.False(GUICanvasSoul.Instance.transform.GetChild(0).gameObject.activeSelf);
            Assert.Contains(screens, screen => !screen.GetColor("_EmissionColor").Equals(Color.black));
            Game.Frames(30);
            // Thirty more frames bring the end screen.
            Assert.NotNull(Game.Find("Canvas/EndScreen"));
        }

        [Fact]
        public void ATrapOnTheWolfDenArmsWhenThePlayerStepsOnItAndKillsAWolfThatComesNear()
        {
            GameObject player = StartStanding();
            TileSeed den = Game.GoTo(player, "WolfDen", Vector3.zero);
            GameObject trap = Object.FindObjectOfType<TrapController>().transform.parent.gameObject;
            // The player starts 3 units south of the trap and walks onto it. Its light turning red
            // marks it armed.
            player.transform.position = trap.transform.position - new Vector3(0f, 0f, 3f);
            Game.Frames(2);
            Game.Aim(trap.transform.position);
            Host.Program.Run("hold W 25");
            Assert.Equal(Color.red, trap.GetComponentInChildren<Light>().color);

            // a wolf that comes by and dies of something else: its body by the trap springs nothing
            WolfLogic[] wolves = Object.FindObjectsOfType<WolfLogic>().Take(2).ToArray();
            wolves[1].transform.position = trap.transform.position + new Vector3(4f, 0f, 0f);
            Game.Frames(2);
            // A wolf 4 units off is killed with 999 damage, and its body is then put 1 unit from
            // the trap.
            wolves[1].GetDamage(player.GetComponent<PlayerLogic>(), 999f, ItemSystem.WeaponType.NONE);
            wolves[1].transform.position = trap.transform.position + new Vector3(1f, 0f, 0f);
            Game.Frames(20);
            // The body springs nothing: the trap object stays active.
            Assert.True(trap.activeSelf);

            WolfLogic wolf = wolves[0];
            // A living wolf on the trap dies within five frames. The trap is deactivated and its
            // record removed from the den's data.
            wolf.transform.position = trap.transform.position;
            Game.Frames(5);
            Assert.True(wolf.IsDead);
            Assert.False(trap.activeSelf);
            Assert.False(den.objectsData.ContainsKey(trap.name));
        }

        [Fact]
        public void AnObjectWhosePrefabIsGoneIsLeftOutWhenItsTileIsShownAndReloaded()
        {
            GameObject player = StartStanding();
            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            // Picks the hidden forest tile west of column 30 with the most objects, where neither
            // it nor the tile two cells east has effects.
            TileSeed forest = Game.Tiles().Where(t => t.Id == "Forest" && t.worldTile == null && t.Pos.x < 30 && t.effectList.Count == 0
                && world[t.Pos.x + 2, t.Pos.y].effectList.Count == 0).OrderByDescending(t => t.objectsData.Count).First();
            var ghost = new Bson.BSONObject();
            // The added record points at the prefab named Swamp01 under the name Ghost.
            ghost["PrefabID"] = "Swamp01";
            ghost["GameObjectName"] = "Ghost";
            forest.AddNewObjectData("Ghost", ghost);
            // and as many trees again, so that its objects take longer to go to the pool than the world takes to look again
            string tree = forest.objectsData.Keys.First(k => k.StartsWith("Tree"));
            for (int i = 0; i < 60; i++)
            {
                // A dump and load round trip gives each copy its own record before it is renamed.
                Bson.BSONObject copy = Bson.SimpleBSON.Load(Bson.SimpleBSON.Dump((Bson.BSONObject)forest.objectsData[tree]));
                copy["GameObjectName"] = tree + i;
                forest.AddNewObjectData(tree + i, copy);
            }
            // Standing on the tile's centre shows it, and no new error may follow within 60
            // frames.
            player.transform.position = new Vector3(forest.Pos.x * 50f + 25f, 0f, forest.Pos.y * 50f + 25f);
            Game.Frames(60);
            Assert.Equal(s_Errors, Engine.errorCount);

            // two tiles away and back while its objects are going to the pool: they come back
            player.transform.position += new Vector3(100f, 0f, 0f);
            for (int i = 0; i < 60 && !forest.worldTile.pushing; i++) Game.Frames(1);
            player.transform.position -= new Vector3(100f, 0f, 0f);
            Game.Frames(120);
            // After returning, the tile is generating slowly and no error has been logged.
            Assert.Equal(WorldTile.GenerateOption.Slow, forest.worldTile.generateOption);
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        [Fact]
        public void TheTilePrefabToolStripsSameNamedObjectsAndThePoolTestHangsItsObjectsUnderOneRoot()
        {
            Game.Start();
            var tool = new GameObject("Tiles").AddComponent<GenerateTilePrefabs>();
            var objects = new GameObject("Objects");
            objects.transform.SetParent(new GameObject("Forest").transform);
            objects.transform.parent.SetParent(tool.transform);
            // Two children both named Tree go under Forest/Objects.
            for (int i = 0; i < 2; i++) new GameObject("Tree").transform.SetParent(objects.transform);
            tool.Generate();
            // After Generate, the generated Forest prefab's Objects has no children: both
            // same-named objects are removed.
            Assert.Equal(0, tool.transform.Find("TilePrefabs").Find("Forest").Find("Objects").childCount);

            var pool = new GameObject("Pool").AddComponent<InitializePullObjects>();
            // The pool's pullObject and player fields are set to a Snowball object and the tool's
            // object.
            Host.Scenes.Set(pool, "pullObject", new GameObject("Snowball"));
            Host.Scenes.Set(pool, "player", tool.gameObject);
            Game.Frames(1);
            // One frame later a single RootPullObjects holds 4000 children, and no cloned root
            // exists.
            Assert.Equal(4000, GameObject.Find("RootPullObjects").transform.childCount);
            Assert.Null(GameObject.Find("RootPullObjects(Clone)"));
        }

        [Fact]
        public void TheNightChillsThePlayerAndTheNextDayWarmsHimAgain()
        {
            GameObject player = StartStanding();
            var cycle = Object.FindObjectOfType<DayNightControl>();
            var effects = player.GetComponent<PlayerStats>().effectsController;
            // Waits in steps of 30 frames, at most 240 steps, for night; the cold effect must then
            // be active.
            for (int i = 0; i < 240 && cycle.currentPhase != DayNightControl.DayPhase.Night; i++) Game.Frames(30);
            Assert.True(effects.ActiveEffects.ContainsKey("Eff_NightCold"));
            // Waits the same way for day, which removes the cold effect without any error logged.
            for (int i = 0; i < 240 && cycle.currentPhase != DayNightControl.DayPhase.Day; i++) Game.Frames(30);
            Assert.False(effects.ActiveEffects.ContainsKey("Eff_NightCold"));
            Assert.Equal(s_Errors, Engine.errorCount);
        }
    }
}

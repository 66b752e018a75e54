using System.Globalization;
using System.Linq;
using UnityEngine;
using WorldGeneration;
using Xunit;

namespace Tests
{
    /// <summary>The world after the player stands up: mining, creatures, world items, equipment, builds, the house, time of day.</summary>
    public class WorldTests
    {
        static int s_Errors;

        static GameObject StartStanding()
        {
            Random.InitState(7);
            GameObject player = Game.StartStanding();
            s_Errors = Engine.errorCount;
            return player;
        }

        /// <summary>Points the mouse at a world point, as the player would.</summary>
        static void Aim(Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            Host.Program.Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
        }

        static void Swing(Vector3 at)
        {
            Aim(at);
            Host.Program.Run("press Mouse0");
            Game.Frames(20);
        }

        static int Count(GameObject player, string itemId) { return player.GetComponent<PlayerInventory>().GetItemCount(itemId); }

        static string[] Quests(string list)
        {
            var quests = (Bson.BSONArray)Singleton<QuestSystem>.GetInstance().GetBsonData()[list];
            return Enumerable.Range(0, quests.Count).Select(i => quests[i].stringValue).ToArray();
        }

        /// <summary>Stands the player on the first tile of that type, at its centre plus offset, once it is shown.</summary>
        static TileSeed GoTo(GameObject player, string tileId, Vector3 offset)
        {
            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            TileSeed tile = Enumerable.Range(0, world.HorizontalCount * world.VerticialCount)
                .Select(i => world[i % world.HorizontalCount, i / world.HorizontalCount]).First(t => t.Id == tileId);
            player.transform.position = new Vector3(tile.Pos.x * 50f + 25f, 0f, tile.Pos.y * 50f + 25f) + offset;
            Game.Frames(60);
            return tile;
        }

        /// <summary>Stands the player just south of a mining node, facing it, and swings (until it falls).</summary>
        static void Mine(GameObject player, MiningLogic node, int swings = 25)
        {
            player.transform.position = node.transform.position - new Vector3(0f, 0f, 1.3f);
            Game.Frames(35);
            for (int i = 0; i < swings && !node.IsDead; i++) Swing(node.transform.position + Vector3.up);
        }

        static MiningLogic Nearest(GameObject player, string actorId)
        {
            return Object.FindObjectsOfType<MiningLogic>().Where(m => m.ActorID == actorId && !m.IsDead)
                .OrderBy(m => Vector3.Distance(m.transform.position, player.transform.position)).First();
        }

        [Fact]
        public void HittingAStoneGivesStoneAndFellsItAndTreesGiveWoodForTheGatherQuest()
        {
            GameObject player = StartStanding();
            MiningLogic stone = Nearest(player, "Stone");
            TileSeed tile = stone.tileSeed;
            Mine(player, stone, 1);
            float health = stone.Stat.Health.Value;
            string name = stone.name;
            Assert.InRange(health, 32f, 36f);
            Assert.InRange(Count(player, "Item:Stone"), 3, 4);
            for (int i = 0; i < 2; i++)
            {
                // its tile hidden and shown again: the node comes back as it was left
                Vector3 at = player.transform.position;
                player.transform.position = at + new Vector3(200f, 0f, 0f);
                Game.Frames(200);
                player.transform.position = at;
                Game.Frames(200);
            }
            stone = Object.FindObjectsOfType<MiningLogic>().Single(m => m.name == name && m.gameObject.activeInHierarchy);
            Assert.Equal(health, stone.Stat.Health.Value);
            Mine(player, stone);
            Assert.True(stone.IsDead);
            Game.Frames(200);
            Assert.False(stone.gameObject.activeSelf);
            Assert.False(tile.objectsData.ContainsKey(stone.name));

            for (int i = 0; i < 4 && Count(player, "Item:Wood") < 15; i++) Mine(player, Nearest(player, "Tree"));
            Assert.True(Count(player, "Item:Wood") >= 15);
            Assert.Contains("Quest:Tutorial:Gather", Quests("CompletedQuestList"));
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        [Fact]
        public void AWolfSeesThePlayerChasesAndBitesAndDiesToAnAxeDroppingItsLoot()
        {
            GameObject player = StartStanding();
            player.GetComponent<PlayerInventory>().AddItem("Item:StoneAxe", 1);
            Host.Program.Run("press Alpha3");
            Host.Program.Run("press F");
            Assert.Equal("Item:StoneAxe", player.GetComponent<PlayerEquipment>().GetItemObject(ItemSystem.ItemType.Weapon).Id);
            Assert.NotNull(player.GetComponentsInChildren<AttackSender>().FirstOrDefault(s => s.transform.parent.name == "StoneAxe(Clone)"));

            TileSeed den = GoTo(player, "WolfDen", Vector3.zero);
            CreatureLogic wolf = Object.FindObjectsOfType<WolfLogic>().OrderBy(w => Vector3.Distance(w.transform.position, player.transform.position)).First();
            player.transform.position = wolf.transform.position + new Vector3(5f, 0f, 0f);
            Stat health = player.GetComponent<PlayerStats>().Health;
            for (int i = 0; i < 60 && health.Value >= 99f; i++) Game.Frames(5);
            Assert.True(health.Value < 99f);
            Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) < 3f);

            Swing(wolf.transform.position + Vector3.up * 0.5f);
            Assert.InRange(wolf.Stat.Health.Value, 28f, 52f);
            for (int i = 0; i < 30 && !wolf.IsDead; i++)
            {
                // a wounded wolf runs away: the player catches up with it when it stops
                if (Vector3.Distance(wolf.transform.position, player.transform.position) > 2.2f)
                {
                    for (int j = 0; j < 20 && wolf.aiBase.CurrentState == AIBase.StateList.Escape; j++) Game.Frames(10);
                    player.transform.position = wolf.transform.position + (player.transform.position - wolf.transform.position).normalized * 1.8f;
                    Game.Frames(32);
                }
                Swing(wolf.transform.position + Vector3.up * 0.5f);
            }
            Assert.True(wolf.IsDead);
            Assert.False(den.objectsData.ContainsKey(wolf.name));
            Game.Frames(30);
            string[] loot = Object.FindObjectsOfType<ThrowItemController>().Where(t => t.gameObject.activeInHierarchy
                && Vector3.Distance(t.transform.position, wolf.transform.position) < 5f).Select(t => t.GetData()["Item"].stringValue).ToArray();
            Assert.Contains("Item:Leather", loot);
            Assert.Contains("Item:RawMeat", loot);
        }

        [Fact]
        public void AHareRunsFromThePlayer()
        {
            GameObject player = StartStanding();
            CreatureLogic hare = Object.FindObjectsOfType<CreatureLogic>().Where(c => c.ActorID == "Hare")
                .OrderBy(c => Vector3.Distance(c.transform.position, player.transform.position)).First();
            player.transform.position = hare.transform.position + new Vector3(15f, 0f, 0f);
            Game.Frames(60);
            player.transform.position = hare.transform.position + new Vector3(5f, 0f, 0f);
            Game.Frames(5);
            Assert.Equal(AIBase.StateList.Escape, hare.aiBase.CurrentState);
            Game.Frames(60);
            Assert.True(Vector3.Distance(hare.transform.position, player.transform.position) > 6f);
        }

        [Fact]
        public void AThrownItemFliesLandsAndIsPickedUpByClickingIt()
        {
            GameObject player = StartStanding();
            Aim(player.transform.position + new Vector3(0f, 0f, 5f));
            Host.Program.Run("hold Mouse1 10");
            Game.Frames(30);
            Assert.Equal(1, Count(player, "Item:Stick"));
            ThrowItemController stick = Object.FindObjectsOfType<ThrowItemController>().Single(t => t.gameObject.activeInHierarchy);
            Assert.True(stick.transform.position.z > player.transform.position.z + 1f);
            Game.Frames(60);
            Assert.InRange(stick.transform.position.y, -0.1f, 0.5f);

            Aim(stick.transform.position);
            Host.Program.Run("hold W 15");
            Aim(stick.transform.position);
            Host.Program.Run("press Mouse0");
            Game.Frames(5);
            Assert.Equal(2, Count(player, "Item:Stick"));
            Assert.False(stick.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ArmourIsDressedOnTheSkeletonAndAStunShowsItsAura()
        {
            GameObject player = StartStanding();
            var equipment = player.GetComponent<PlayerEquipment>();
            player.GetComponent<PlayerInventory>().AddItem("Item:LeatherJacket", 1);
            Host.Program.Run("press Alpha3");
            Host.Program.Run("press F");
            Assert.Equal("Item:LeatherJacket", equipment.GetItemObject(ItemSystem.ItemType.Body).Id);
            var jacket = player.GetComponentsInChildren<SkinnedMeshRenderer>().Single();
            Assert.Equal(new[] { "Spine", "arm1", "arm2" }, jacket.bones.Select(b => b.name).ToArray());

            player.GetComponent<ControlController>().Stun(1f, "Prefabs/Effects/StunAura");
            Assert.NotNull(player.GetComponentInChildren<SetIEffectOverHead>());
            Game.Frames(40);
            Assert.Null(player.GetComponentInChildren<SetIEffectOverHead>());
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        [Fact]
        public void BuildsStandInFrontOfThePlayerTheShelterOpensAndTheCampfireBurns()
        {
            GameObject player = StartStanding();
            var logic = player.GetComponent<PlayerLogic>();
            var construct = player.GetComponent<BuildConstruct>();
            string entered = null;
            logic.AddingDelegate((id, enter) => entered = id);

            construct.BuildObject("shelter", 1, logic, null, null);
            Game.Frames(2);
            BuildObject shelter = construct.BuildedBuilds["shelter"];
            Assert.Equal("shelter", shelter.logic.ActorID);
            Assert.Equal(200f, shelter.logic.Stat.Health.Value);
            Assert.True(shelter.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(shelter.transform.GetChild(1).gameObject.activeSelf);
            Assert.Same(shelter.GetComponent<ShelterInventory>(), GUICanvasSoul.Instance.GUICanvasShelterInventory);
            Swing(shelter.transform.position + Vector3.up);
            Assert.Equal("shelter", entered);

            player.transform.Rotate(0f, 180f, 0f);
            construct.BuildObject("campfire", 1, logic, null, null);
            var fire = construct.BuildedBuilds["campfire"].GetComponent<BonfireLogic>();
            Assert.True(fire.isBurning);
            Assert.True(fire.Roast("Item:RawMeat"));
            Assert.Equal(s_Errors, Engine.errorCount);
        }

        [Fact]
        public void EnteringTheHouseStartsItsQuestTheDoorOpensAndTheCupboardFinishesIt()
        {
            GameObject player = StartStanding();
            GoTo(player, "HouseTile", new Vector3(0f, 0f, -7.5f));
            var house = Object.FindObjectOfType<House.HouseObject>();
            var door = house.GetComponentInChildren<House.Door>();

            Swing(door.transform.position + Vector3.up);
            Game.Frames(30);
            Assert.True(door.isOpened);
            Aim(house.transform.position);
            Host.Program.Run("hold W 60");
            Assert.Contains("Quest:House:Explore", Quests("ActivatedQuestList"));
            Assert.True(house.GetComponentsInChildren<House.HouseStage>().First().isViewed);
            EffectsController effects = player.GetComponent<PlayerStats>().effectsController;
            Assert.Single(effects.ActiveEffects["Eff_In_House"]);

            Swing(house.GetComponentInChildren<QuestUsable>().transform.position);
            Assert.Contains("Quest:House:Explore", Quests("CompletedQuestList"));
            Host.Program.Run("hold S 90");
            Assert.False(house.GetComponentsInChildren<House.HouseStage>().First().isViewed);
            Assert.False(effects.ActiveEffects.ContainsKey("Eff_In_House"));
        }

        [Fact]
        public void AnOpenedDoorAndThePlaneTailsQuestTileSurviveASave()
        {
            GameObject player = StartStanding();
            GoTo(player, "HouseTile", new Vector3(0f, 0f, -7.5f));
            Swing(Object.FindObjectOfType<House.Door>().transform.position + Vector3.up);
            Game.Frames(30);

            player = Game.SaveAndContinue().gameObject;
            var door = Object.FindObjectsOfType<House.Door>().Single(d => d.gameObject.activeInHierarchy);
            Assert.True(door.isOpened);
            Assert.Equal(90f, door.transform.GetChild(0).localEulerAngles.y, 1);

            GoTo(player, "PlaneTail", Vector3.zero);
            Assert.Contains("Quest:IRIS816Flight:TryToFind", Quests("CompletedQuestList"));
        }

        [Fact]
        public void ATrapArmsWhenThePlayerStepsOnItAndKillsAHareThatComesNear()
        {
            GameObject player = StartStanding();
            var trap = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Traps/SnareTrap"), player.transform.position + new Vector3(0f, 0f, 3f), Quaternion.identity);
            Aim(trap.transform.position);
            Host.Program.Run("hold W 25");
            Assert.Equal(Color.red, trap.GetComponentInChildren<Light>().color);

            CreatureLogic hare = Object.FindObjectsOfType<CreatureLogic>().First(c => c.ActorID == "Hare");
            hare.transform.position = trap.transform.position + new Vector3(4f, 0f, 0f);
            Game.Frames(2);
            hare.transform.position = trap.transform.position + new Vector3(1f, 0f, 0f);
            Game.Frames(30);
            Assert.True(hare.IsDead);
            Assert.True(trap == null);
        }

        [Fact]
        public void DaysNightsAndStormsRunForGameMinutesWithoutFaults()
        {
            StartStanding();
            Game.Frames(30 * 60 * 4);
            Assert.Equal(s_Errors, Engine.errorCount);
        }
    }
}

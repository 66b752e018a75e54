// The outside libraries as the game uses them: JSON balance, BSON saves and A* paths.
using System.Globalization;
using System.Linq;
using Bson;
using UnityEngine;
using WorldGeneration;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ProfileBalanceInitialisesAPlayerStat()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            JSONObject player = Singleton<SceneObjectSystem>.GetInstance().GetData["Player"];
            var stat = new Stat("CritModifier");

            stat.Init(player["Stats"]["CritModifier"]);

            Assert.Equal(2f, stat.BaseValue);
            Assert.Equal(1f, stat.MinValue);
            Assert.Equal(5f, stat.MaxValue);
            Assert.Equal(0.3f, stat.criticalPercent);
            stat.Value = 9f;
            Assert.Equal(5f, stat.Value);
            float timer = 0f;
            Assert.True(player["Shuteye"].GetField(ref timer, "Timer"));
            Assert.Equal(30f, timer);
            Assert.False(player["Shuteye"].GetField(ref timer, "Missing"));
            Assert.Equal("Item:Berries", player["Inventory"].list[1]["Item"].str);
            Assert.Equal(3, (int)player["Inventory"].list[1]["Count"].n);
        }

        [Fact]
        public void StatBsonRoundTripKeepsFractions()
        {
            var saved = new Stat("Health");
            saved.Value = 57.5f;

            BSONObject loaded = SimpleBSON.Load(SimpleBSON.Dump(saved.GetBSONObject()));
            var stat = new Stat("Health");
            stat.InitBsonData(loaded);

            Assert.Equal(-42.5, loaded["AdditionalValue"].doubleValue);
            Assert.Equal(100f, stat.BaseValue);
            Assert.Equal(100f, stat.MaxValue);
            Assert.Equal(0.3f, stat.criticalPercent);
            Assert.Equal(57.5f, stat.Value);
        }

        [Fact]
        public void AWolfFindsItsWayAroundAWallToThePlayer()
        {
            Random.InitState(7);
            GameObject player = Game.StartStanding();
            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            TileSeed den = Enumerable.Range(0, world.HorizontalCount * world.VerticialCount)
                .Select(i => world[i % world.HorizontalCount, i / world.HorizontalCount]).First(t => t.Id == "WolfDen");
            player.transform.position = new Vector3(den.Pos.x * 50f + 25f, 0f, den.Pos.y * 50f + 25f);
            Game.Frames(60);
            WolfLogic wolf = Object.FindObjectsOfType<WolfLogic>().OrderBy(w => Vector3.Distance(w.transform.position, player.transform.position)).First();
            var wall = new GameObject("Wall");
            wall.transform.position = wolf.transform.position + new Vector3(3f, 1f, 0f);
            Bounds blocked = new Bounds(wall.transform.position, new Vector3(1f, 2f, 8f));
            wall.AddComponent<BoxCollider>().size = blocked.size;
            player.transform.position = wolf.transform.position + new Vector3(6f, 0f, 0f);

            bool crossed = false;
            for (int i = 0; i < 150 && Vector3.Distance(wolf.transform.position, player.transform.position) > 2.5f; i++)
            {
                Game.Frames(1);
                crossed |= blocked.Contains(new Vector3(wolf.transform.position.x, blocked.center.y, wolf.transform.position.z));
            }

            Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) <= 2.5f);
            Assert.False(crossed);
        }
    }
}

// The outside libraries as the game uses them: JSON balance, BSON saves and A* paths.
using System;
using System.Globalization;
using Bson;
using Pathfinding;
using UnityEngine;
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
        public void StatBsonRoundTripKeepsWholeNumbersAndCutsFractions()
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
            // Stat writes floats as doubles but reads them back through Int64: 57.5 health loads as 58.
            Assert.Equal(58f, stat.Value);
        }

        [Fact]
        public void SeekerFindsAPathAroundAWallAndFailsOutsideTheGrid()
        {
            Engine.Reset();
            GridGraph graph = new GameObject("A*").AddComponent<AstarPath>().astarData.gridGraph;
            Assert.Same(graph, AstarPath.active.astarData.gridGraph);
            graph.center = Vector3.zero;
            graph.Width = graph.Depth = 20;
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0f, 1f, 0f);
            wall.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 10f);
            var creature = new GameObject("Wolf").AddComponent<Seeker>();
            Vector3 start = new Vector3(-5f, 0f, 0f), end = new Vector3(5f, 0f, 0f);
            Path found = null;

            creature.StartPath(start, end, p => found = p);

            Assert.False(found.error);
            Assert.Equal(start, found.vectorPath[0]);
            Assert.Equal(end, found.vectorPath[found.vectorPath.Count - 1]);
            Assert.DoesNotContain(found.vectorPath, v => Math.Abs(v.x) <= 0.5f && Math.Abs(v.z) <= 5f);
            Assert.Contains(found.vectorPath, v => Math.Abs(v.z) > 5f);

            Assert.True(creature.StartPath(start, new Vector3(50f, 0f, 0f), p => found = p).error);
            Assert.True(found.error);
        }
    }
}

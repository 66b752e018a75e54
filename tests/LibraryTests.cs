// The outside libraries as the game uses them: JSON balance and A* paths.
using System.Globalization;
using System.Linq;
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
            // Pins the thread's culture to the invariant one, so that reading the profile's
            // numbers does not depend on the machine's regional number format.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            JSONObject player = Singleton<SceneObjectSystem>.GetInstance().GetData["Player"];
            var stat = new Stat("CritModifier");

            // Init takes base, minimum, maximum and critical percentage from the Player profile's
            // CritModifier entry.
            stat.Init(player["Stats"]["CritModifier"]);

            Assert.Equal(2f, stat.BaseValue);
            Assert.Equal(1f, stat.MinValue);
            Assert.Equal(5f, stat.MaxValue);
            Assert.Equal(0.3f, stat.criticalPercent);
            // Assigning 9, above the maximum of 5, reads back as 5: Value is held inside the
            // stat's range.
            stat.Value = 9f;
            Assert.Equal(5f, stat.Value);
        }

        [Fact]
        public void AWolfFindsItsWayAroundAWallToThePlayer()
        {
            GameObject player = Game.StartStanding();
            Game.GoTo(player, "WolfDen", Vector3.zero);
            WolfLogic wolf = Game.Nearest<WolfLogic>(player);
            var wall = new GameObject("Wall");
            // The wall stands 3 units along x from the wolf and is 8 units deep in z. With the
            // player put 6 units along x, the straight line from wolf to player runs through the
            // wall.
            wall.transform.position = wolf.transform.position + new Vector3(3f, 1f, 0f);
            Bounds blocked = new Bounds(wall.transform.position, new Vector3(1f, 2f, 8f));
            wall.AddComponent<BoxCollider>().size = blocked.size;
            player.transform.position = wolf.transform.position + new Vector3(6f, 0f, 0f);

            bool crossed = false;
            // Advances one frame at a time for at most 150 frames, stopping as soon as the wolf is
            // within 2.5 units of the player.
            for (int i = 0; i < 150 && Vector3.Distance(wolf.transform.position, player.transform.position) > 2.5f; i++)
            {
                Game.Frames(1);
                // Tests the wolf's ground position against the wall's box at the box's own height,
                // so only x and z count. Once true, crossed stays true.
                crossed |= blocked.Contains(new Vector3(wolf.transform.position.x, blocked.center.y, wolf.transform.position.z));
            }

            Assert.True(Vector3.Distance(wolf.transform.position, player.transform.position) <= 2.5f);
            Assert.False(crossed);
        }
    }
}

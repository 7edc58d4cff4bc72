/*
 * Loads the World scene directly with seed 1 and runs 30 seconds. It checks that every player has
 * landed 0.5 to 1.5 units above the terrain and that no exception was raised along the way.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : HostTest
    {
        [Fact]
        public void ScriptLoadingWorldLandsEveryPlayerOnTheTerrain()
        {
            Run("seed 1", "scene World", "run 30");

            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            Assert.NotEmpty(players);
            foreach (GameObject p in players)
            {
                Assert.True(p.GetComponent<Parachute>().landed);
                float ground = Terrain.activeTerrain.SampleHeight(p.transform.position);
                Assert.InRange(p.transform.position.y - ground, 0.5f, 1.5f);
            }
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}

/*
 * Tests the end of a match: death and a loss, being the last one alive and a win, the delayed
 * rewarded ad, and the shrinking gas. Each test starts a match through HostTest helpers, kills
 * players or moves them by hand, and then advances the game with Run steps. It then checks the
 * end-of-match panel texts, the coin and match counters in ZPlayerPrefs, and the ad lines written
 * to output. The loss case goes on to the menu to check that the saved totals are shown there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MatchEndTests : HostTest
    {
        [Fact]
        public void DyingShowsWhoKilledYouSavesTheLossAndReturnsToTheMenu()
        {
            // The username is set in the menu before the match, so that it can appear on the
            // end-of-match panel as "Ana".
            Run("run 1.5", "click Manager OpenSettings", "set Username Ana", "run 0.1");
            StartMatch();
            CalmBots();
            // The first two bots are killed so the place is counted from fewer survivors: 30
            // players minus these two leaves 28 alive when the player dies, hence "28/30".
            Bots[0].health = 0;
            Bots[1].health = 0;
            Bots[0].Death();
            Bots[1].Death();
            Run("run 0.1");
            // With one kill, the panel reads "YOU KILLED 1 PLAYERS" and the loss pays 300 coins.
            Game.playersKilled = 1;
            Player player = Me.GetComponent<Player>();
            // The first 60 damage comes from one unit to the player's right and leaves the player
            // alive. The indicator then points there at 270 degrees of z rotation.
            player.Damage(60, "Player42", Me.transform.position + Vector3.right);
            Assert.Equal(270, Game.damageIndicator.eulerAngles.z, 0);
            // The second 60 damage takes the player past the 100 health checked in MatchTests.
            // This triggers the death camera and the end panel.
            player.Damage(60, "Player42", Me.transform.position + Vector3.right);
            Vector3 cameraStart = Engine.Objects.Single(o => o.name == "Death Camera(Clone)").transform.position;
            Run("run 0.5");
            // The death camera must sink more than half a unit during the next half second of
            // play.
            Assert.True(Engine.Objects.Single(o => o.name == "Death Camera(Clone)").transform.position.y < cameraStart.y - 0.5f);
            Assert.Equal(new[] { "Ana", "28/30", "YOU HAS BEEN KILLED BY Player42", "YOU KILLED 1 PLAYERS", "+300" },
                new[] { "End Match Username", "End Match Place", "End Match Text", "End Match Players Killed", "End Match Coins" }.Select(Text));
            Assert.False(Me.activeSelf);
            // No rewarded ad is shown at the moment of death; it only appears after the further
            // wait below.
            Assert.DoesNotContain("rewardedVideo", output.ToString());
            Run("run 0.6");
            Assert.Contains("Advertisement shown: rewardedVideo", output.ToString());
            // The loss is saved at once: one loss, and the coin total goes from zero to 300.
            Assert.Equal((1, 300), (ZPlayerPrefs.GetInt("Matches Loss"), ZPlayerPrefs.GetInt("BC Coins")));

            // Disconnecting returns to the menu, whose Coins and Matches Loss labels read the
            // saved values.
            Run("click Manager Disconnect", "run 1.5");
            Assert.Equal(("300", "1"), (Text("Coins"), Text("Matches Loss")));
        }

        [Fact]
        public void TheLastOneStandingWinsAndFreezes()
        {
            // NoAds is set here, so the win must not show the rewarded ad that
            // WinningShowsTheRewardedAdAfterTwoSeconds expects.
            PlayerPrefs.SetInt("NoAds", 1);
            StartMatch();
            // Killing every bot with a head hit leaves the local player as the only survivor. That
            // makes the place 1/30.
            foreach (Bot bot in Bots) bot.Damage(200, "Head", Vector3.zero, 0, false);
            Run("run 0.1");
            Game.playersKilled = 2;
            Run("run 3");
            Assert.Equal(new[] { "1/30", "CONGRATULATIONS, YOU ARE THE LONE SURVIVOR!" }, new[] { "End Match Place", "End Match Text" }.Select(Text));
            // Two kills and a win pay 1100 coins, compared with 300 for the one-kill loss.
            Assert.Equal("+1100", Text("End Match Coins"));
            Assert.Equal((1, 1100), (ZPlayerPrefs.GetInt("Matches Won"), ZPlayerPrefs.GetInt("BC Coins")));
            // After the win, both Movement and Look must be disabled, so the player can neither
            // walk nor turn.
            Assert.False(Me.GetComponent<Movement>().enabled || Me.GetComponent<Look>().enabled);
            Assert.DoesNotContain("rewardedVideo", output.ToString());
        }

        [Fact]
        public void WinningShowsTheRewardedAdAfterTwoSeconds()
        {
            StartMatch();
            foreach (Bot bot in Bots) bot.Damage(200, "Head", Vector3.zero, 0, false);
            // The ad must not have appeared after 1.9 seconds but must appear by 2.1. This
            // brackets the two-second delay.
            Run("run 1.9");
            Assert.DoesNotContain("rewardedVideo", output.ToString());
            Run("run 0.2");
            Assert.Contains("Advertisement shown: rewardedVideo", output.ToString());
        }

        [Fact]
        public void GasComesAfterTwoMinutesAndHurtsOnlyThoseOutside()
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            // The two waits bracket the moment the gas appears: it is absent, with no safe-area
            // marker, after the first wait, and present 0.3 seconds later.
            Run("run 117.8");
            Assert.Null(GameObject.FindGameObjectWithTag("Gas"));
            Assert.False(Game.GetComponent<MapManager>().safeAreaMarker.GetComponent<UnityEngine.UI.Image>().enabled);
            Run("run 0.3");
            GameObject gas = GameObject.FindGameObjectWithTag("Gas");
            // The gas centre lies within 250 units of the map centre on both axes, and it is
            // smaller than 600 across.
            Assert.InRange(Mathf.Abs(gas.transform.position.x), 0, 250);
            Assert.InRange(Mathf.Abs(gas.transform.position.z), 0, 250);
            Assert.True(gas.transform.localScale.x < 600);
            Assert.True(Game.GetComponent<MapManager>().miniMapSafeAreaMarker.GetComponent<UnityEngine.UI.Image>().enabled);

            Bot inside = Bots[0];
            inside.transform.position = gas.transform.position + new Vector3(0, 20, 0);
            // The landing point is 320 units from the gas centre, stepping toward the far side so
            // that it stays on the island. For example, gas at x = 200 gives x = -120.
            float outsideX = gas.transform.position.x > 0 ? gas.transform.position.x - 320 : gas.transform.position.x + 320;
            LandAt(outsideX, gas.transform.position.z);
            Run("run 3");
            Player player = Me.GetComponent<Player>();
            // After three seconds outside, the player has lost between 2 and 24 health, always in
            // even steps.
            Assert.InRange(player.health, 76, 98);
            Assert.Equal(0, player.health % 2);
            int insideHealth = inside.health, outsideHealth = player.health;
            Run("run 2");
            // The bot inside the gas takes no damage, while the player outside keeps losing
            // health.
            Assert.Equal(insideHealth, inside.health);
            Assert.True(player.health < outsideHealth);
        }
    }
}

/*
 * Drives the host to test bot behaviour. Each test starts a match, sets bots and weapons up
 * through their components, advances time with run commands, then checks health, ammo, HUD texts
 * and the clone names of spawned objects. Some tests calm every bot and switch back on only the
 * one they watch, so no other bot acts. Where it is checked, an Engine.ExceptionCount of zero
 * shows that no frame threw while the assertions held.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BotTests : HostTest
    {
        [Fact]
        public void BotsArmThemselvesFightAndThinTheField()
        {
            StartMatch(5);
            int tracers = 0, bodies = 0;
            // The match runs for seventy one-second steps. Peaks are taken every second because
            // tracers and bodies are removed later, so a single count at the end could see none.
            for (int second = 0; second < 70; second++)
            {
                Run("run 1");
                tracers = System.Math.Max(tracers, Engine.Objects.Count(o => o.name == "Bullet Tracer(Clone)"));
                bodies = System.Math.Max(bodies, Engine.Objects.Count(o => o.name == "Dead Bot(Clone)"));
            }
            // At least one bot must have picked up a weapon on its own and hold it active, and at
            // least one must wear some armour piece.
            Assert.Contains(Bots, b => b.geared && b.currentWeapon != null && b.currentWeapon.gameObject.activeSelf);
            Assert.Contains(Bots, b => b.helmet.activeSelf || b.heavyHelmet.activeSelf || b.chestPlate.activeSelf || b.heavyChestPlate.activeSelf);
            Assert.True(tracers > 0 && bodies > 0);
            // Fewer than 30 must be shown as alive; int.Parse throws if the HUD text is not a
            // plain number.
            Assert.True(int.Parse(Text("Players Alive")) < 30);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Theory]
        [InlineData("Ak-47")]
        [InlineData("Sks")]
        public void AnArmedBotShootsThePlayerInSight(string weapon)
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            // All bots were stopped high up. This one is brought 20 units ahead along z, marked
            // landed and switched back on, so it is the only one that can shoot.
            Bot bot = Bots[0];
            bot.transform.position = Me.transform.position + new Vector3(0, 0, 20);
            bot.GetComponent<Parachute>().landed = true;
            bot.GetComponent<BotControllerOptimized>().enabled = true;
            // The weapon is spawned one unit below the bot instead of being handed to it, so the
            // bot must arm itself by its own pick-up.
            UnityEngine.Object.Instantiate(Prefab(weapon).gameObject, bot.transform.position + Vector3.down, Quaternion.identity);
            Run("run 4");
            // A magazine below its full size proves that at least one shot was fired.
            Assert.True(bot.geared && bot.currentWeapon.currentMagazine < bot.currentWeapon.magazineSize);
            Player player = Me.GetComponent<Player>();
            Assert.True(player.health < 100);
            // The health bar slider must equal the player's exact health, not merely move.
            Assert.Equal(player.health, Named("Health Bar").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.True(Named("Damage Indicator").GetComponent<CanvasGroup>().alpha > 0);
            Assert.True(Game.painImage.color.a > 0);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void TheLastBotAliveStopsShootingAndHeadsForTheSafeZone()
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            Bot bot = Bots[0];
            // 200 to the head kills every other bot, since health starts at 100 in these tests.
            foreach (Bot other in Bots.Skip(1)) other.Damage(200, "Head", Vector3.zero, 0, false);
            bot.transform.position = Me.transform.position + new Vector3(0, 0, 20);
            bot.GetComponent<Parachute>().landed = true;
            bot.GetComponent<BotControllerOptimized>().enabled = true;
            UnityEngine.Object.Instantiate(Prefab("Ak-47").gameObject, bot.transform.position + Vector3.down, Quaternion.identity);
            Run("run 1");
            // The player dies to this bot, which leaves it the last one alive; gas is then spawned
            // 100 units away along x.
            Me.GetComponent<Player>().Damage(200, bot.username, bot.transform.position);
            Vector3 gas = UnityEngine.Object.Instantiate(Game.gas, bot.transform.position + new Vector3(100, 0, 0), Quaternion.identity).transform.position;
            float before = Vector3.Distance(bot.transform.position, gas);
            Run("run 3");
            Assert.False(bot.currentWeapon.shooting);
            // Within three seconds the bot must have stopped shooting and closed more than 5 units
            // on the gas, e.g. from 100 to under 95.
            Assert.True(Vector3.Distance(bot.transform.position, gas) < before - 5);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void ABotHitAgainInTheFrameItDiesLeavesOneBodyAndDropsItsThingsOnce()
        {
            StartMatch();
            Bot bot = Bots[0];
            Vector3 where = bot.transform.position;
            bot.playerWeapons.GetComponent<BotWeaponManager>().AddWeapon("Sks", 10, 20);
            bot.currentWeapon = bot.playerWeapons.GetComponent<BotWeaponManager>().currentWeapon.GetComponent<BotWeapon>();
            // A killing head shot and a second hit land in the same frame, before any run, so the
            // death must be handled only once.
            bot.Damage(200, "Head", Vector3.zero, 0, false);
            bot.Damage(2, "Gas", Vector3.zero, 0, false);
            Run("run 0.05");
            // Single fails on zero or two bodies, and on zero or two items within 2 units; the bot
            // held only the Sks.
            Assert.Single(Engine.Objects, o => o.name == "Dead Bot(Clone)");
            Assert.Single(GameObject.FindGameObjectsWithTag("Item"), i => Vector3.Distance(i.transform.position, where) < 2);
        }

        [Fact]
        public void ABotPickingUpTheWeaponItHoldsOnlyGainsItsAmmo()
        {
            StartMatch();
            BotWeaponManager weapons = Bots[0].playerWeapons.GetComponent<BotWeaponManager>();
            weapons.AddWeapon("Sks", 10, 20);
            weapons.AddWeapon("Sks", 5, 30);
            BotWeapon sks = weapons.primaryWeapon.GetComponent<BotWeapon>();
            // The second Sks adds its 30 reserve to the first's 20, giving 50. The magazine stays
            // at 10, since its own 5 rounds are not added, and nothing goes to the secondary slot.
            Assert.Equal((null, 10, 50), (weapons.secondaryWeapon, sks.currentMagazine, sks.totalBullets));
        }

        [Theory]
        [InlineData(0, 0, 50)]
        [InlineData(1, 0, 40)]
        [InlineData(2, 2, 18)]
        [InlineData(1, 2, 24)]
        public void GearReducesTheDamageABotDealsThePlayer(float chest, float helmet, int damage)
        {
            StartMatch();
            Player player = Me.GetComponent<Player>();
            // gear.x is the chest level and gear.y the helmet level. 50 damage becomes 40 with
            // chest 1, 24 with chest 1 and helmet 2, and 18 with both at 2.
            player.gear = new Vector2(chest, helmet);
            player.Damage(50, "Player1", new Vector3(5, 300, 0));
            // Player health starts at 100, so it reads 100 minus the damage dealt.
            Assert.Equal(100 - damage, player.health);
        }

        [Theory]
        [InlineData(0.75f, "", 20)]
        [InlineData(0.75f, "Helmet", 12)]
        [InlineData(0.4f, "Heavy Chestplate", 5)]
        [InlineData(-0.4f, "", 5)]
        public void ABotsShotDamagesAnotherBotByPartAndGear(float height, string gear, int damage)
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            Bot shooter = Bots[0], target = Bots[1];
            shooter.transform.position = Me.transform.position + new Vector3(3, 0, 0);
            target.transform.position = Me.transform.position + new Vector3(3, 0, 5);
            // The gear is a child of the target found by name; First throws if the bot has no such
            // child.
            if (gear != "") Engine.Objects.First(o => o.transform.root == target.transform && o.name == gear).SetActive(true);
            BotWeaponManager weapons = shooter.playerWeapons.GetComponent<BotWeaponManager>();
            weapons.AddWeapon("Ak-47", 30, 90);
            BotWeapon gun = weapons.currentWeapon.GetComponent<BotWeapon>();
            Run("run 0.05");
            // Spread 0 and a spine turned straight at the aim point make the shot land where the
            // row says.
            gun.spread = 0;
            Transform spine = shooter.GetComponent<BotControllerOptimized>().spine;
            spine.rotation = Quaternion.LookRotation(target.transform.position + Vector3.up * height - spine.position);
            // currentRate is set to 1 and shooting is held for only 0.02 s, so the target's health
            // must show exactly one row's damage.
            gun.currentRate = 1;
            gun.shooting = true;
            Run("run 0.02");
            gun.shooting = false;
            Assert.Equal(100 - damage, target.health);
            Assert.Contains(Engine.Objects, o => o.name == "Bullet Tracer(Clone)");
        }
    }
}

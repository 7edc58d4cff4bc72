/*
 * Tests the player's weapons by driving the host. Armed gives a landed player, with bots calmed,
 * holding a weapon added with the given reserve. Target moves a calm bot in front of the player,
 * Aim sets the pitch, and Fire presses and releases the action through the Manager's click
 * commands. Assertions read weapon fields, bot health, HUD texts, ZPlayerPrefs counters and the
 * clone names of spawned objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CombatTests : HostTest
    {
        /// <summary>
        /// The weapons manager sits on the first child of the player's camera; GetChild throws if
        /// the camera has none.
        /// </summary>
        static WeaponsManager Weapons => Me.GetComponent<Player>().playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>();
        /// <summary>
        /// This is read anew on each use, so after a switch it gives the weapon now held.
        /// </summary>
        static Weapon Gun => Me.GetComponent<Player>().currentWeapon;

        // A landed player with nobody else moving, holding the given weapon.
        Weapon Armed(string weapon, int reserve = 60)
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            // The magazine argument is 0. Reserve counts below follow the given reserve, e.g. 60
            // becomes 35 after one 25-round reload.
            Weapons.AddWeapon(weapon, 0, reserve);
            Run("run 0.1");
            return Gun;
        }

        // One of the calm bots, standing in front of the player at that distance.
        static Bot Target(float distance)
        {
            // Only bots still at CalmBots' height of 900 qualify. Each call therefore takes a bot
            // not yet placed, as long as the player stands below 800, so two calls give two
            // different bots.
            Bot bot = Bots.First(b => b.transform.position.y > 800);
            bot.transform.position = Me.transform.position + Me.transform.forward * distance;
            return bot;
        }

        void Aim(float pitch)
        {
            // Positive pitch looks down: Aim(40) points at the ground ahead, as the dirt hole test
            // shows.
            Me.GetComponent<Look>().currentRotation.x = pitch;
            Run("run 0.05");
        }

        /// <summary>
        /// Fire is held for the given seconds, then a 0.3 s wait lets shots and hits finish before
        /// the assertions.
        /// </summary>
        void Fire(float seconds = 0.05f) => Run("click Manager ActionPress", "run " + seconds, "click Manager ActionRelease", "run 0.3");

        [Fact]
        public void HoldingFireShootsEveryRateOfFireAndReloadsAfterTheLastRound()
        {
            Weapon gun = Armed("Ump-45");
            Assert.Equal(25, gun.currentMagazine);
            Run("click Manager ActionPress", "run 0.5");
            // Half a second of held fire must have spawned at least five bullets and some shells,
            // kicked the recoil to a negative x and pushed the crosshair's Top above 25.
            Assert.True(Engine.Objects.Count(o => o.name == "Bullet(Clone)") >= 5);
            Assert.Contains(Engine.Objects, o => o.name == "Empty Shell(Clone)");
            Assert.Equal("Ump-45 Shot", gun.GetComponent<AudioSource>().clip.name);
            Assert.True(Me.GetComponent<Look>().recoilRotation.x < 0);
            Assert.True(Named("Top").transform.localPosition.y > 25);
            Run("run 0.5");
            int fired = 25 - gun.currentMagazine;
            // One second of holding fires 10 to 15 of the 25 rounds.
            Assert.InRange(fired, 10, 15);

            Run("run 1.5");
            // By 2.5 s of holding, the magazine is empty and a reload has started on its own.
            Assert.True(gun.reloading);
            Run("click Manager ActionRelease", "run 2.5");
            // The reload takes 25 from the 60 reserve, leaving 35.
            Assert.Equal((25, 35), (gun.currentMagazine, gun.totalBullets));
            Run("run 2");
            // Two seconds after release, the Top part settles back near 20.
            Assert.InRange(Named("Top").transform.localPosition.y, 19, 21);
        }

        [Theory]
        [InlineData(0, "", 56, "Headshot")]
        [InlineData(0, "Helmet", 33, "Headshot")]
        [InlineData(0, "Heavy Helmet", 28, "Headshot")]
        [InlineData(3.43f, "", 28, "Hit")]
        [InlineData(7.97f, "Chestplate", 23, "Hit")]
        [InlineData(3.43f, "Heavy Chestplate", 14, "Hit")]
        [InlineData(12.4f, "Heavy Helmet", 14, "Hit")]
        public void ABulletDamagesABotByThePartHitAndItsGear(float pitch, string gear, int damage, string sound)
        {
            Armed("Ump-45");
            Bot bot = Target(5);
            if (gear != "") Engine.Objects.First(o => o.transform.root == bot.transform && o.name == gear).SetActive(true);
            Aim(pitch);
            Fire();
            Assert.Equal(100 - damage, bot.health);
            Assert.Equal(sound, Game.GetComponent<AudioSource>().clip.name);
            // Counters start at zero because each test has its own prefs file; only a headshot
            // raises Headshots to 1.
            Assert.Equal(sound == "Headshot" ? 1 : 0, ZPlayerPrefs.GetInt("Headshots"));
            Assert.True(Blood());
        }

        static bool Blood() => Engine.Objects.Any(o => o.name == "Blood(Clone)");

        [Fact]
        public void AKillShowsTheFeedForFiveSecondsAndTheBotDropsItsThings()
        {
            Armed("Ump-45");
            Bot bot = Target(5);
            // Health is set low enough that the single press below is expected to kill the bot.
            bot.health = 20;
            bot.playerWeapons.GetComponent<BotWeaponManager>().AddWeapon("Sks", 10, 20);
            bot.currentWeapon = bot.playerWeapons.GetComponent<BotWeaponManager>().currentWeapon.GetComponent<BotWeapon>();
            bot.EquipGear(2);
            Vector3 where = bot.transform.position;
            Aim(3.43f);
            Run("click Manager ActionPress", "run 0.05", "click Manager ActionRelease", "run 0.25");
            Assert.True(Shown("Hit Marker"));

            // The destroyed bot compares equal to null, yet its username is still read from the
            // same reference for the feed text.
            Assert.True(bot == null);
            Assert.Equal("KILLED " + bot.username, Text("Kill Feed"));
            Assert.Equal("1 KILLS", Text("Kills"));
            Assert.Equal(1, ZPlayerPrefs.GetInt("Players Killed"));
            Assert.Contains(Engine.Objects, o => o.name == "Dead Bot(Clone)");
            // The items within 1.5 units of where the bot stood, sorted by name, must be exactly
            // its Helmet and Sks.
            string[] drops = GameObject.FindGameObjectsWithTag("Item").Where(i => Vector3.Distance(i.transform.position, where) < 1.5f)
                .Select(i => i.GetComponent<Item>().itemName).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Helmet", "Sks" }, drops);

            // After 5 s the feed and kill texts are cleared but the body stays; after another 5 s
            // the body is gone.
            Run("run 5");
            Assert.Equal("", Text("Kill Feed"));
            Assert.Equal("", Text("Kills"));
            Assert.Contains(Engine.Objects, o => o.name == "Dead Bot(Clone)");
            Run("run 5");
            Assert.DoesNotContain(Engine.Objects, o => o.name == "Dead Bot(Clone)");
        }

        [Fact]
        public void ShotsIntoTheGroundLeaveDirtHolesWithASound()
        {
            Armed("M1911");
            Aim(40);
            Fire();
            // Single throws unless exactly one hole exists, so the pistol fires just once in a
            // 0.05 s press.
            GameObject hole = Engine.Objects.Single(o => o.name == "Dirt Bullet Hole(Clone)");
            Assert.True(hole.GetComponent<AudioSource>().isPlaying);
            // Precision 1 compares to one decimal place, so the hole must sit on the terrain
            // surface.
            Assert.Equal(Terrain.activeTerrain.SampleHeight(hole.transform.position), hole.transform.position.y, 1);
        }

        [Fact]
        public void APiercingBulletGoesThroughABotAtHalfDamage()
        {
            Armed("Sniper Rifle");
            Bot near = Target(5), far = Target(10);
            Aim(3.43f);
            Fire();
            // The near bot takes 90 and the bullet goes on to hit the far bot for half, 45:
            // 100-90=10 and 100-45=55.
            Assert.Equal((10, 55), (near.health, far.health));
        }

        [Fact]
        public void ReloadRefillsAPartlySpentMagazineFromThePooledReserve()
        {
            Weapon gun = Armed("Ump-45", 30);
            Run("click Manager Reload", "run 0.1");
            // A reload with a full magazine does not start.
            Assert.False(gun.reloading);

            Aim(40);
            Fire(0.2f);
            int left = gun.currentMagazine;
            Run("click Manager Reload", "run 0.1");
            Assert.True(gun.reloading);
            Run("run 2");
            // The refill takes 25 minus left from the 30 reserve; e.g. with 22 left it takes 3 and
            // leaves 27.
            Assert.Equal((25, 30 + left - 25), (gun.currentMagazine, gun.totalBullets));

            gun.totalBullets = 0;
            Fire(0.2f);
            Run("click Manager Reload", "run 0.1");
            // With no reserve, a reload does not start.
            Assert.False(gun.reloading);
        }

        [Fact]
        public void AimingNarrowsTheViewHidesTheCrosshairAndEndsOnReload()
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            Run("click Manager Aim", "run 0.1");
            // Aim does nothing while no weapon is held.
            Assert.False(Manager<ControlManager>().aiming);

            Weapons.AddWeapon("Ak-47", 0, 60);
            Run("run 0.1", "click Manager Aim", "run 1");
            Camera camera = Me.GetComponent<Player>().playerCamera.GetComponent<Camera>();
            // After a second of aiming, the field of view is narrowed to between 40 and 41.
            Assert.InRange(camera.fieldOfView, 40, 41);
            Assert.False(Shown("Crosshair"));

            Aim(40);
            Fire(0.05f);
            // Recoil stays above -0.3 while aiming.
            Assert.True(Me.GetComponent<Look>().recoilRotation.x > -0.3f);
            Run("click Manager Reload", "run 0.1");
            // A reload ends aiming and brings the crosshair back.
            Assert.False(Manager<ControlManager>().aiming);
            Assert.True(Shown("Crosshair"));
        }

        [Fact]
        public void AttachmentsPutOnOneSightAtATimeAndToggleTheSilencer()
        {
            Weapon gun = Armed("Ak-47");
            Assert.True(Shown("Attachments Button"));
            Run("click Manager ShowAttachmentsMenu", "click Manager EquipAcogSight");
            Assert.True(gun.acogSight.activeSelf);
            Run("click Manager EquipScope");
            // Sights are exclusive: choosing the scope turns the acog off.
            Assert.Equal((false, true), (gun.acogSight.activeSelf, gun.scopeSight.activeSelf));
            // Clicking EquipScope a second time takes it off and leaves the iron sights;
            // EquipSilencer puts the silencer on.
            Run("click Manager EquipScope", "click Manager EquipSilencer", "click Manager HideAttachmentsMenu", "run 0.1");
            Assert.False(gun.scopeSight.activeSelf || gun.acogSight.activeSelf || gun.redDotSight.activeSelf || gun.holographicSight.activeSelf);
            Assert.True(gun.ironSights.activeSelf);

            Aim(40);
            Fire();
            Assert.Equal("Silenced Shot", gun.GetComponent<AudioSource>().clip.name);
            Run("click Manager EquipSilencer");
            Assert.False(gun.silencer.activeSelf);

            Weapons.AddWeapon("Revolver", 0, 12);
            Run("run 0.1");
            // The revolver offers no attachments, so the button is hidden.
            Assert.False(Shown("Attachments Button"));
        }

        [Fact]
        public void SwitchingSwapsTheSlotsUnlessFiring()
        {
            Armed("Ak-47");
            Run("click Manager SwitchWeapons", "run 0.1");
            // With only one weapon, a switch keeps the Ak-47 and throws nothing.
            Assert.Equal(("Ak-47", 0), (Text("Weapon Name"), Engine.ExceptionCount));
            Weapons.AddWeapon("M1911", 0, 14);
            Run("run 0.1", "click Manager SwitchWeapons", "run 0.1");
            Assert.Equal("Ak-47", Text("Weapon Name"));

            Aim(40);
            // SwitchWeapons is ignored while fire is held.
            Run("click Manager ActionPress", "run 0.1", "click Manager SwitchWeapons", "click Manager ActionRelease", "run 0.1");
            Assert.Equal("Ak-47", Text("Weapon Name"));
            Run("click Manager SwitchWeapons", "run 0.1");
            // The HUD shows the M1911 as 1911.
            Assert.Equal("1911", Text("Weapon Name"));

            // Switched away within the fire cooldown, the pistol still fires when it comes back.
            Run("click Manager ActionPress", "run 0.02", "click Manager ActionRelease", "run 0.02", "click Manager SwitchWeapons", "run 0.5", "click Manager SwitchWeapons", "run 0.1");
            int loaded = Gun.currentMagazine;
            Fire();
            // One round spent after switching back shows that the pistol fired.
            Assert.Equal(loaded - 1, Gun.currentMagazine);
        }

        [Fact]
        public void AMedkitHealsTwentyWhenHurtAndNothingWithoutOne()
        {
            StartMatch();
            CalmBots();
            Player player = Me.GetComponent<Player>();
            player.health = 70;
            Run("click Manager Medkit");
            // Without a medkit, health stays at 70.
            Assert.Equal(70, player.health);

            player.AddMedkit();
            Run("click Manager Medkit", "run 0.1");
            // One medkit heals 20, from 70 to 90, and is used up.
            Assert.Equal((90, 0), (player.health, player.medkitCount));
            Assert.Equal("0", Text("Medkit Count"));
        }
    }
}

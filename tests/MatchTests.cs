/*
 * Tests the start of a match and the player's controls in the World scene. It checks the 30
 * players spawned in the sky, the item placement, the HUD, graphics settings, the terrain
 * painting, the parachute, the joystick and look input, and the island edge. It also covers
 * picking up weapons, gear and consumables, and shows how the weapon slots fill, merge ammo and
 * drop the replaced weapon. Most tests call CalmBots and LandAt first, then drive input through
 * touch and click commands in Run.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
    public class MatchTests : HostTest
    {
        [Fact]
        public void MatchStartsWithThirtyPlayersInTheSkyItemsInTownsAndTheHud()
        {
            // Quality 5 should give grass density 0.6 and bloom on. A 50% resolution scale halves
            // the default 1920 width to 960.
            PlayerPrefs.SetFloat("Graphics Quality", 5);
            PlayerPrefs.SetFloat("Resolution Scale", 50);
            StartMatch();

            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            Assert.Equal(30, players.Length);
            Assert.All(players, p =>
            {
                // All 30 players start between 295 and 320 units high and within 350 units of the
                // centre on both axes.
                Assert.InRange(p.transform.position.y, 295, 320);
                Assert.InRange(Mathf.Abs(p.transform.position.x), 0, 350);
                Assert.InRange(Mathf.Abs(p.transform.position.z), 0, 350);
            });
            GameObject[] points = GameObject.FindGameObjectsWithTag("Item Spawn Point");
            GameObject[] items = GameObject.FindGameObjectsWithTag("Item");
            // Each spawn point yields at least one item and at most two. Every item must lie
            // within 0.8 units of some spawn point.
            Assert.InRange(items.Length, points.Length, points.Length * 2);
            Assert.All(items, i => Assert.Contains(points, p => Vector3.Distance(p.transform.position, i.transform.position) < 0.8f));

            Assert.Equal(0.6f, Terrain.activeTerrain.detailObjectDensity);
            Assert.Equal(960, Screen.width);
            Assert.True(Me.GetComponent<Player>().playerCamera.GetComponent<BloomOptimized>().enabled);
            Run("run 0.1");
            // Before anything is picked up, the HUD shows dashes for the weapon and all 30 players
            // alive.
            Assert.Equal(new[] { "-", "-/-", "30" }, new[] { "Weapon Name", "Weapon Ammo", "Players Alive" }.Select(Text));
            Assert.Equal(100, Named("Health Bar").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.Equal("59", GUI.Labels.Single());
        }

        [Fact]
        public void LowQualityTurnsOffGrassAndImageEffects()
        {
            // Quality 2 turns off grass density and the vignette effect on the player camera.
            PlayerPrefs.SetFloat("Graphics Quality", 2);
            StartMatch();
            Assert.Equal(0, Terrain.activeTerrain.detailObjectDensity);
            Assert.False(Me.GetComponent<Player>().playerCamera.GetComponent<VignetteAndChromaticAberration>().enabled);
        }

        [Fact]
        public void TerrainIsPaintedFromHeightAndSteepness()
        {
            StartMatch();
            TerrainData data = Terrain.activeTerrain.terrainData;
            float[,,] map = data.GetAlphamaps(0, 0, data.alphamapWidth, data.alphamapHeight);
            int[,] grass = data.GetDetailLayer(0, 0, data.detailResolution, data.detailResolution, 0);
            int cliffs = 0, beaches = 0;
            for (int y = 0; y < data.alphamapHeight; y++)
                for (int x = 0; x < data.alphamapWidth; x++)
                {
                    // The alphamap index is scaled by 129/128 to sample the height grid, so x =
                    // 100 reads height sample 101. Steepness is read at the normalized position of
                    // the cell.
                    float height = data.GetHeight(Mathf.RoundToInt(x * 129 / 128f), Mathf.RoundToInt(y * 129 / 128f)), steepness = data.GetSteepness((float)x / data.alphamapWidth, (float)y / data.alphamapHeight);
                    // Layer 2 is cliffs and takes steep cells; layer 0 takes low ground below 4.
                    // Between 4 and 8, layer 1 blends in by (height - 4) / 4, so height 6 gives
                    // 0.5. Height exactly 4, or 8 and above, expects layer 1 in full.
                    if (steepness > 40) { Assert.Equal(1, map[y, x, 2]); cliffs++; }
                    else if (height < 4) Assert.Equal(1, map[y, x, 0]);
                    else if (height > 4 && height < 8) { Assert.Equal((height - 4) / 4, map[y, x, 1], 3); beaches++; }
                    else Assert.Equal(1, map[y, x, 1]);
                    // Grass density is 8 wherever layer 1 outweighs one half, and 0 elsewhere.
                    Assert.Equal(map[y, x, 1] > 0.5f ? 8 : 0, grass[y, x]);
                }
            // The map must contain at least one cliff cell and one blended cell, so that the
            // checks above are not empty.
            Assert.True(cliffs > 0 && beaches > 0);
            Assert.NotEmpty(data.treeInstances);
            Assert.All(data.treeInstances, t =>
            {
                // Tree positions are normalized from 0 to 1 and map to world coordinates from -400
                // to 400. For example, 0.5 maps to 0.
                Vector3 world = new Vector3(t.position.x * 800 - 400, 0, t.position.z * 800 - 400);
                // Trees only stand at height 8 or more, on slopes below 40 degrees.
                Assert.True(Terrain.activeTerrain.SampleHeight(world) >= 8);
                Assert.True(data.GetSteepness(t.position.x, t.position.z) < 40);
            });
        }

        [Fact]
        public void ParachuteOpensInTheAirWithLimitedPitchAndClosesOnLanding()
        {
            StartMatch();
            Parachute parachute = Me.GetComponent<Parachute>();
            // An upward drag on the right half would pitch the view. While the parachute is open,
            // pitch stops at -10.
            Run("touch 1 began 1500 500", "touch 1 moved 1500 600 0 3000", "run 0.1");
            Assert.True(parachute.parachute.activeSelf && parachute.arms.activeSelf);
            Assert.Equal(-10, Me.GetComponent<Look>().finalRotation.x);

            Run("run 20");
            Assert.True(parachute.landed);
            Assert.False(parachute.parachute.activeSelf || parachute.arms.activeSelf);
            // Once landed, the same drag pitches beyond -10, and the parachute stays closed.
            Run("touch 1 began 1500 500", "touch 1 moved 1500 600 0 3000", "run 0.5");
            Assert.True(Me.GetComponent<Look>().finalRotation.x < -10);
            Assert.True(parachute.landed);
        }

        [Fact]
        public void JoystickWalksRunsCrouchesAndJumps()
        {
            StartMatch();
            CalmBots();
            LandAt(-100, 100);
            Vector3 start = Me.transform.position;
            // A 40 pixel push on the joystick walks about 3 units in one second, straight ahead
            // along z. It plays a grass step sound.
            Run("touch 0 began 300 300", "touch 0 moved 300 340 0 40", "run 1");
            Assert.True(Named("Joystick").GetComponent<CanvasGroup>().alpha > 0.5f);
            Vector3 walked = Me.transform.position - start;
            Assert.InRange(walked.z, 2.5f, 3.5f);
            Assert.InRange(Mathf.Abs(walked.x), 0, 0.1f);
            Assert.Contains(Me.GetComponent<AudioSource>().clip.name, new[] { "Grass Step 1", "Grass Step 2" });

            start = Me.transform.position;
            // A 100 pixel push sets runPressed and covers 6 to 7.5 units per second.
            Run("touch 0 moved 300 400 0 100", "run 1");
            Assert.True(Manager<ControlManager>().runPressed);
            Assert.InRange((Me.transform.position - start).z, 6, 7.5f);

            float standing = Me.transform.position.y - Terrain.activeTerrain.SampleHeight(Me.transform.position);
            start = Me.transform.position;
            // Crouching with the joystick pulled back slows the player to 1 to 2.2 units per
            // second. It also lowers the body by more than 0.3 units relative to the ground.
            Run("touch 0 moved 300 340 0 -60", "click Manager Crouch", "run 1");
            Assert.InRange((Me.transform.position - start).z, 1, 2.2f);
            Assert.True(Me.transform.position.y - Terrain.activeTerrain.SampleHeight(Me.transform.position) < standing - 0.3f);

            Run("click Manager Crouch", "touch 0 ended 300 340", "run 1");
            start = Me.transform.position;
            // A jump rises over half a unit within 0.2 seconds. The player then lands within 0.1
            // units of the take-off point.
            Run("click Manager JumpPress", "run 0.2", "click Manager JumpRelease");
            Assert.True(Me.transform.position.y > start.y + 0.5f);
            Run("run 2");
            Assert.InRange(Vector3.Distance(start, Me.transform.position), 0, 0.1f);
        }

        [Fact]
        public void PlayerCantLeaveTheIsland()
        {
            StartMatch();
            CalmBots();
            // The player starts at x = 390 facing +x. Three seconds of running must not carry them
            // past x = 395.2.
            LandAt(390, 0);
            Me.transform.rotation = Quaternion.Euler(0, 90, 0);
            // Look keeps its own rotation, so it is set along with the transform to keep the
            // facing from being reset.
            Me.GetComponent<Look>().currentRotation.y = 90;
            Run("touch 0 began 300 300", "touch 0 moved 300 400 0 100", "run 3");
            Assert.InRange(Me.transform.position.x, 390, 395.2f);
        }

        [Fact]
        public void RightHalfDragTurnsTheViewBySensitivity()
        {
            PlayerPrefs.SetFloat("Look Sensitivity", 0.5f);
            StartMatch();
            CalmBots();
            LandAt(-100, 100);
            Look look = Me.GetComponent<Look>();
            // At sensitivity 0.5, a 120 pixel drag gives 6 degrees of yaw. A drag of -60 pixels
            // gives +3 degrees of pitch, because the vertical sign is inverted.
            Run("touch 1 began 1500 500", "touch 1 moved 1600 480 120 -60", "run 0.02");
            Assert.Equal(120 * 3 / 60f, look.currentRotation.y, 3);
            Assert.Equal(60 * 3 / 60f, look.currentRotation.x, 3);
            Assert.Equal(look.currentRotation.y, Me.transform.eulerAngles.y, 1);
            // Turning also tilts the held-weapon root away from identity.
            Assert.NotEqual(Quaternion.identity, look.playerWeapons.localRotation);

            Me.GetComponent<Player>().playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon("Ak-47", 30, 60);
            // While aiming with the red dot equipped, the drag of (50, 20) reaches the reticle as
            // (50, -20), with y negated.
            Run("run 0.1", "click Manager EquipRedDot", "click Manager Aim", "touch 1 moved 1600 480 50 20", "run 0.02");
            Reticle reticle = Engine.Objects.First(o => o.name == "Red Dot Sight" && o.activeInHierarchy).GetComponent<Reticle>();
            Assert.Equal(new Vector2(50, -20), reticle.input);
        }

        [Fact]
        public void FacingAnItemShowsItsNameAndPickingItUpArmsThePlayer()
        {
            StartMatch();
            CalmBots();
            LandAt(-100, 100);
            GameObject rifle = PutInFront("M-16");
            LookDown();
            Assert.True(Shown("Pick Up Button"));
            // The pickup prompt shows the item's display name, which can differ from its item
            // name.
            Assert.Equal("Mr-16", Text("Pick Up Text"));

            Run("click Manager Pickup", "run 0.1");
            Assert.False(rifle.activeSelf);
            Assert.Equal(new[] { "Mr-16", "30/60" }, new[] { "Weapon Name", "Weapon Ammo" }.Select(Text));
            Assert.False(Shown("Pick Up Button"));

            PutInFront("Heavy Helmet");
            Run("run 0.1", "click Manager Pickup", "run 0.1");
            // The heavy helmet sets the y component of gear to 2.
            Assert.Equal(2, Me.GetComponent<Player>().gear.y);
            Run("click Manager ShowEquipment", "run 0.1");
            Assert.True(Shown("Heavy Helmet Icon"));
            Run("click Manager HideEquipment");

            PutInFront("Medkit");
            Run("run 0.1", "click Manager Pickup", "run 0.1");
            Assert.Equal("1", Text("Medkit Count"));

            PutInFront("Acog");
            Run("run 0.1", "click Manager Pickup", "click Manager ShowAttachmentsMenu", "run 0.1");
            Assert.True(Shown("Acog"));

            // A weapon is left on the ground while the held one fires, and taken after.
            GameObject sks = PutInFront("Sks");
            Run("click Manager HideAttachmentsMenu", "run 0.1", "click Manager ActionPress", "run 0.05", "click Manager Pickup", "click Manager ActionRelease", "run 0.1");
            Assert.True(sks.activeSelf);
            Run("click Manager Pickup", "run 0.1");
            Assert.Equal("Sks", Text("Weapon Name"));
        }

        [Fact]
        public void WeaponsFillPrimaryThenSecondaryAddAmmoThenReplaceTheCurrentOne()
        {
            StartMatch();
            CalmBots();
            LandAt(-100, 100);
            WeaponsManager weapons = Me.GetComponent<Player>().playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>();
            Run("run 0.1");
            weapons.AddWeapon("Ak-47", 30, 60);
            Run("run 0.1");
            // A second Ak-47 adds its 60 reserve rounds to the primary, giving 120, and leaves the
            // secondary slot empty.
            weapons.AddWeapon("Ak-47", 30, 60);
            Assert.Equal((null, 120), (weapons.secondaryWeapon, weapons.primaryWeapon.GetComponent<Weapon>().totalBullets));
            // A pistol fills the empty secondary slot and becomes the current weapon.
            weapons.AddWeapon("M1911", 7, 14);
            Run("run 0.1");
            Assert.Equal(("Ak-47", "M1911", "M1911"), (weapons.primaryWeapon.name, weapons.secondaryWeapon.name, weapons.currentWeapon.name));

            // A third Ak-47 adds another 60 rounds, giving 180.
            weapons.AddWeapon("Ak-47", 30, 60);
            Assert.Equal(180, weapons.primaryWeapon.GetComponent<Weapon>().totalBullets);

            // With both slots full, a new weapon replaces the current one. The displaced M1911 is
            // dropped within 2 units, still holding 7 and 14 rounds.
            weapons.AddWeapon("Shotgun", 5, 10);
            Run("run 0.1");
            Assert.Equal(("Ak-47", "Shotgun", "Shotgun"), (weapons.primaryWeapon.name, weapons.secondaryWeapon.name, weapons.currentWeapon.name));
            GameObject dropped = GameObject.FindGameObjectsWithTag("Item").Single(i => i.GetComponent<Item>().itemName == "M1911" && Vector3.Distance(i.transform.position, Me.transform.position) < 2);
            Assert.Equal((7, 14), (dropped.GetComponent<WeaponItem>().currentMagazine, dropped.GetComponent<WeaponItem>().totalBullets));
        }

        [Fact]
        public void ChangingGearTierDropsTheOtherTier()
        {
            StartMatch();
            CalmBots();
            LandAt(-100, 100);
            LookDown();
            Player player = Me.GetComponent<Player>();
            // After the heavy chestplate and then two light ones, only the heavy chestplate lies
            // nearby. The tier change drops the old piece, and the duplicate light piece leaves
            // nothing behind.
            foreach (string gear in new[] { "Heavy Chestplate", "Chestplate", "Chestplate" })
            {
                PutInFront(gear);
                Run("run 0.1", "click Manager Pickup");
            }
            Assert.Equal(1, player.gear.x);
            string[] near = GameObject.FindGameObjectsWithTag("Item").Where(i => Vector3.Distance(i.transform.position, Me.transform.position) < 2)
                .Select(i => i.GetComponent<Item>().itemName).ToArray();
            Assert.Equal(new[] { "Heavy Chestplate" }, near);
        }

        [Theory]
        [InlineData("Ump-45", "Pmu-45")]
        [InlineData("M1911", "1911")]
        [InlineData("As Val", "Sr Val")]
        [InlineData("Sks", "Sks")]
        public void WeaponsShowTheirDisplayNames(string weapon, string shown)
        {
            StartMatch();
            // The pickup prompt and the HUD weapon name must show the same display name for each
            // weapon.
            Game.ShowPickupButton(weapon);
            Me.GetComponent<Player>().playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon(weapon, 1, 0);
            Run("run 0.02");
            Assert.Equal(shown, Text("Pick Up Text"));
            Assert.Equal(shown, Text("Weapon Name"));
        }
    }
}

/*
 * Tests the main menu: the loading screen, default and persisted settings, panel switching, and
 * browsing, buying and equipping weapon skins. It also covers the free-coins ad, the no-ads
 * purchase and starting a match with the saved settings. Launch restarts the game within one test,
 * which is how launch counts and saved PlayerPrefs are checked. Coins live in ZPlayerPrefs under
 * "BC Coins", while owned skins are a string per weapon in PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class MenuTests : HostTest
    {
        /// <summary>
        /// Looked up again on each use, so it finds the Manager in whatever scene is currently
        /// loaded.
        /// </summary>
        static LoadoutManager Loadout => Named("Manager").GetComponent<LoadoutManager>();
        /// <summary>
        /// Takes the first object with that name that has a MeshRenderer, so the displayed model is
        /// found and not a holder object.
        /// </summary>
        static Material ModelMaterial(string weapon) =>
            Engine.Objects.First(o => o.name == weapon && o.GetComponent<MeshRenderer>() != null).GetComponent<MeshRenderer>().material;

        [Fact]
        public void FirstLaunchShowsDefaultsAndAnAdAndLaterLaunchesAlternate()
        {
            // The Connection screen is still up at 0.5 seconds and gives way to the main menu by
            // 1.5 seconds.
            Run("run 0.5");
            Assert.True(Shown("Connection"));
            Assert.False(Shown("Main Menu"));
            Run("run 1");
            Assert.False(Shown("Connection"));
            Assert.True(Shown("Main Menu"));
            Assert.False(Shown("Settings"));
            Run("click Manager OpenSettings");
            Assert.Matches("^Player[0-9]+$", Named("Username").GetComponent<UnityEngine.UI.InputField>().text);
            Assert.Equal(new[] { "3", "0.5", "1000", "100%", "0", "0" },
                new[] { "Graphics Quality Value", "Look Sensitivity Value", "Rendering Distance Value", "Resolution Scale Value", "Coins", "Matches Won" }.Select(Text));
            Assert.Equal(1920, PlayerPrefs.GetInt("Resolution Width"));
            // The first launch shows a video ad and sets Sessions to 1.
            Assert.Contains("Advertisement shown: video", output.ToString());
            Assert.Equal(1, PlayerPrefs.GetInt("Sessions"));

            PlayerPrefs.SetInt("Resolution Width", 1280);
            PlayerPrefs.SetInt("Resolution Height", 720);
            output.GetStringBuilder().Clear();
            // The second launch shows no ad and applies the saved resolution of 1280. The third
            // launch shows an ad again, so ads alternate between launches.
            Launch();
            Run("run 0.1");
            Assert.DoesNotContain("Advertisement shown", output.ToString());
            Assert.Equal(1280, Screen.width);

            Launch();
            Run("run 0.1");
            Assert.Contains("Advertisement shown: video", output.ToString());
        }

        [Fact]
        public void SettingsFollowTheSlidersAndComeBackOnTheNextLaunch()
        {
            // Each slider value is set through the menu and must show in its label. Graphics
            // Quality also changes the quality level.
            Run("run 1.5", "click Manager OpenSettings", "set Username Ana", "set \"Graphics Quality\" 5", "set \"Look Sensitivity\" 0.8",
                "set \"Rendering Distance\" 600", "set \"Resolution Scale\" 50", "run 0.1");
            Assert.Equal(new[] { "5", "0.8", "600", "50%" },
                new[] { "Graphics Quality Value", "Look Sensitivity Value", "Rendering Distance Value", "Resolution Scale Value" }.Select(Text));
            Assert.Equal(5, QualitySettings.GetQualityLevel());

            Launch();
            Run("run 1.5", "click Manager OpenSettings");
            Assert.Equal("Ana", Named("Username").GetComponent<UnityEngine.UI.InputField>().text);
            Assert.Equal(new[] { "5", "0.8", "600", "50%" },
                new[] { "Graphics Quality Value", "Look Sensitivity Value", "Rendering Distance Value", "Resolution Scale Value" }.Select(Text));
        }

        [Fact]
        public void PanelsOpenWithAClickAndLeavingTheLoadoutHidesItsWeapons()
        {
            // Opening the shop hides the main menu and settings and plays the button click sound.
            Run("run 1.5", "click Manager OpenShop");
            Assert.True(Shown("Shop"));
            Assert.False(Shown("Main Menu") || Shown("Settings"));
            Assert.Equal("Button Click", Named("Manager").GetComponent<AudioSource>().clip.name);

            Run("click Manager OpenLoadout", "click Manager SelectWeapon Ak-47", "click Manager SelectSkin Ak-47,Default");
            Assert.True(Shown("Equip Button"));
            // Going back to the main menu hides the displayed weapon model and the loadout buttons
            // along with the panels.
            Run("click Manager OpenMainMenu");
            Assert.True(Shown("Main Menu"));
            Assert.False(Shown("Ak-47") || Shown("Equip Button") || Shown("Buy Button") || Shown("Loadout") || Shown("Shop"));

            Run("click Manager OpenTwitterPage");
            Assert.Contains("OpenURL: https://twitter.com/", output.ToString());
        }

        [Fact]
        public void BrowsingShowsOneWeaponItsSkinAndTheRightButton()
        {
            Run("run 1.5", "click Manager OpenLoadout", "click Manager SelectWeapon M-16", "click Manager SelectWeapon Ak-47");
            // After switching from M-16 to Ak-47, the only active weapon objects are named Ak-47.
            Assert.Equal(new[] { "Ak-47", "Ak-47" }, Engine.Objects.Where(o => o.activeInHierarchy && Host.Scenes.WeaponNames.Contains(o.name)).Select(o => o.name));

            Run("click Manager SelectSkin Ak-47,Forest");
            Assert.Equal("Forest", ModelMaterial("Ak-47").name);
            // Forest costs 5000 and is not owned, so the Buy button shows and the price is red
            // while the coins fall short.
            Assert.True(Shown("Buy Button"));
            Assert.Equal("5000", Text("Price"));
            Assert.Equal(Color.red, Named("Price").GetComponent<UnityEngine.UI.Text>().color);

            Run("click Manager SelectSkin Ak-47,Default");
            Assert.Equal("Default", ModelMaterial("Ak-47").name);
            Assert.True(Shown("Equip Button"));
            Assert.False(Shown("Buy Button"));

            // A 100 pixel drag turns the weapon display 100 * 8 / 60, about 13.33 degrees, to a
            // yaw of about 346.67.
            Run("touch 0 moved 900 500 100 0", "run 0.02");
            Assert.Equal(360 - 100 * 8 / 60f, Named("Weapon Display").transform.eulerAngles.y, 2);
        }

        [Fact]
        public void PriceIsWhiteWhenTheCoinsReachIt()
        {
            Run("run 1.5");
            // Coins exactly equal to the 5000 price count as enough, so the price turns white.
            ZPlayerPrefs.SetInt("BC Coins", 5000);
            Run("click Manager SelectSkin Ak-47,Forest");
            Assert.Equal(Color.white, Named("Price").GetComponent<UnityEngine.UI.Text>().color);
        }

        [Fact]
        public void BuyingASkinTakesItsPriceOnceAndOffersEquipFromThenOn()
        {
            Run("run 1.5", "click Manager OpenLoadout");
            ZPlayerPrefs.SetInt("BC Coins", 6000);
            // Buying Forest with 6000 coins leaves 1000 and switches the button to Equip.
            Run("click Manager SelectWeapon Ak-47", "click Manager SelectSkin Ak-47,Forest", "click Manager BuySkin", "run 0.1");
            Assert.Equal("1000", Text("Coins"));
            Assert.True(Shown("Equip Button"));
            Assert.False(Shown("Buy Button"));

            // Coming back to Forest later still offers Equip, so the price is taken only once.
            Run("click Manager SelectSkin Ak-47,Default", "click Manager SelectSkin Ak-47,Forest");
            Assert.True(Shown("Equip Button"));
            Assert.False(Shown("Buy Button"));

            // Urban cannot be bought with 1000 coins. Nothing is charged and it stays unowned.
            Run("click Manager SelectSkin Ak-47,Urban", "click Manager BuySkin", "run 0.1");
            Assert.Equal("1000", Text("Coins"));
            Assert.True(Shown("Buy Button"));
            Assert.False(Loadout.IsPurchased("Ak-47", "Urban"));
        }

        [Fact]
        public void OwnershipMatchesWholeEntriesOfThatWeaponsList()
        {
            // Owned skins are stored per weapon as a comma-terminated list. "Ghost" must not match
            // inside "Ghosts", and another weapon's list is not read.
            PlayerPrefs.SetString("Owned Ump-45 Skins", "Ghosts,Rust,");
            Assert.True(Loadout.IsPurchased("Ump-45", "Rust"));
            Assert.False(Loadout.IsPurchased("Ump-45", "Ghost"));
            Assert.False(Loadout.IsPurchased("Ak-47", "Rust"));
        }

        [Fact]
        public void AnEquippedSkinIsWornInTheMatch()
        {
            Run("run 1.5", "click Manager OpenLoadout", "click Manager SelectWeapon Ak-47");
            PlayerPrefs.SetString("Owned Ak-47 Skins", "Forest,");
            Run("click Manager SelectSkin Ak-47,Forest", "click Manager EquipSkin");
            // Equipping Forest stores 1 under the weapon's skin key. The World scene then reads
            // that key to apply the skin to the Ak-47 given to the player.
            Assert.Equal(1, PlayerPrefs.GetInt("Ak-47Skin"));

            Run("scene World", "run 0.1");
            Manager<GameManager>().localPlayer.GetComponent<Player>().playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon("Ak-47", 30, 60);
            Run("run 0.1");
            WeaponSkinManager skin = Engine.Objects.First(o => o.name == "Ak-47" && o.activeInHierarchy).GetComponent<WeaponSkinManager>();
            Assert.Equal("Forest", skin.weaponMesh.material.name);
        }

        [Fact]
        public void FreeCoinsBannerAndARewardedAdAdd500Coins()
        {
            Run("run 1.5", "click Manager ShowFreeCoinsBanner");
            Assert.True(Shown("Free Coins Banner"));
            // Watching the rewarded ad adds 500 coins, shown once the banner closes.
            Run("click Manager FreeCoinsAd", "click Manager CloseFreeCoinsBanner", "run 0.1");
            Assert.False(Shown("Free Coins Banner"));
            Assert.Contains("Advertisement shown: rewardedVideo", output.ToString());
            Assert.Equal("500", Text("Coins"));
        }

        [Fact]
        public void NoAdsIsRefusedByTheStoreUnlessATestApprovesIt()
        {
            Run("run 1.5", "click Manager BuyNoAds");
            Assert.Contains("OnPurchaseFailed", output.ToString());
            Assert.False(PlayerPrefs.HasKey("NoAds"));

            // ApprovePurchases is static. It is reset in finally so that a failed run cannot leave
            // later tests with approved purchases.
            StoreController.ApprovePurchases = true;
            try { Run("click Manager BuyNoAds"); }
            finally { StoreController.ApprovePurchases = false; }
            Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));

            // With Sessions at 2, the next launch is one that would show an ad, as seen in the
            // first test. Its absence shows that NoAds suppresses it.
            PlayerPrefs.SetInt("Sessions", 2);
            output.GetStringBuilder().Clear();
            Launch();
            Run("run 0.1");
            Assert.DoesNotContain("Advertisement shown", output.ToString());
        }

        [Fact]
        public void PlayConnectsThenLoadsTheWorldWithTheSavedSettings()
        {
            // Look sensitivity 0.8 on the slider becomes 4.2 on the player's Look. Rendering
            // distance 600 becomes the camera's far clip plane.
            Run("run 1.5", "click Manager OpenSettings", "set \"Look Sensitivity\" 0.8", "set \"Rendering Distance\" 600", "click Manager OpenMainMenu", "click Manager Play", "run 0.5");
            Assert.True(Shown("Connection"));
            Run("run 1");
            Assert.Equal("World", Engine.SceneName);
            Run("run 0.1");
            GameObject player = Manager<GameManager>().localPlayer;
            Assert.Equal(4.2f, player.GetComponent<Look>().sensitivity, 3);
            Assert.Equal(600, player.GetComponent<Player>().playerCamera.GetComponent<Camera>().farClipPlane);
        }
    }
}

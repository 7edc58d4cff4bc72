// The two scenes, built in code as the engine would load them: every object and reference the
// scripts look up, with plain values. Art is blank: placeholder materials, clips and textures.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// The tag Program.Show uses to list active panels; Ui sets it when panel is true, and the
        /// loadout weapon models receive it directly.
        /// </summary>
        public const string PanelTag = "Panel";
        /// <summary>
        /// Layer numbers are turned into masks with shifts. Ground plus hitbox gives 1 | 1024 =
        /// 1025; the bot weapons add the player layer for 1281; pickup uses ground plus item, 1 |
        /// 2048 = 2049.
        /// </summary>
        public const int GroundLayer = 0, PlayerLayer = 8, BotLayer = 9, HitboxLayer = 10, ItemLayer = 11, BulletLayer = 12;

        /// <summary>
        /// The order matters: loadout meshes are bound to their fields by index 0 to 8, the first
        /// nine built items are taken as weapon pickups, and player and bot weapon arrays follow
        /// this order. Reordering would bind them to the wrong weapons.
        /// </summary>
        public static readonly string[] WeaponNames = { "Ak-47", "M-16", "Ump-45", "Sniper Rifle", "M1911", "Shotgun", "Revolver", "Sks", "As Val" };
        /// <summary>
        /// Every weapon name must be a key here, since Skins indexes this table directly. The first
        /// name of each list becomes the material a world weapon starts with.
        /// </summary>
        static readonly Dictionary<string, string[]> SkinNames = new Dictionary<string, string[]>
        {
            ["Ak-47"] = new[] { "Default", "Forest", "Urban", "Golden", "Veteran" },
            ["M-16"] = new[] { "Default", "Forest", "Vulcan", "Water", "Sporting" },
            ["Ump-45"] = new[] { "Default", "Rust", "Wild", "Vector", "Ghost" },
            ["Sniper Rifle"] = new[] { "Default", "Polymer", "Carbon", "Snake", "Hex" },
            ["M1911"] = new[] { "Default", "Elite", "Ghost", "Golden" },
            ["Shotgun"] = new[] { "Default", "Forest", "Veteran", "Sporting", "Cubex" },
            ["Revolver"] = new[] { "Default", "Elite", "Rage", "Golden", "Heat" },
            ["Sks"] = new[] { "Default", "Lime", "Tan", "Golden", "Raster" },
            ["As Val"] = new[] { "Default", "Water", "Tan", "Ghost", "Elite" },
        };

        // Type (automatic, semi-automatic, shotgun), damage, seconds between shots, magazine, reload time.
        static readonly Dictionary<string, (int type, int damage, float rate, int magazine, float reload)> Guns =
            new Dictionary<string, (int, int, float, int, float)>
            {
                // Tuple fields follow the comment above. For example, the Ak-47 is type 0
                // (automatic) with 40 damage, 0.1 s between shots, a 30-round magazine and a 2.5 s
                // reload; its bot copy fires every 0.2 s for 10 damage.
                ["Ak-47"] = (0, 40, 0.1f, 30, 2.5f),
                ["M-16"] = (0, 35, 0.08f, 30, 2.3f),
                ["Ump-45"] = (0, 28, 0.07f, 25, 2f),
                ["Sniper Rifle"] = (1, 90, 1.2f, 5, 3f),
                ["M1911"] = (1, 25, 0.25f, 7, 1.5f),
                ["Shotgun"] = (2, 18, 0.9f, 5, 3f),
                ["Revolver"] = (1, 45, 0.6f, 6, 2.5f),
                ["Sks"] = (1, 50, 0.3f, 10, 2.5f),
                ["As Val"] = (0, 33, 0.08f, 20, 2.2f),
            };
        /// <summary>
        /// Weapons listed here are built without a silencer and with attachments set to false.
        /// </summary>
        static readonly string[] PistolsAndShotgun = { "M1911", "Shotgun", "Revolver" };
        /// <summary>
        /// Gear item names; the HUD's equipment icons and the bot's armour children use the same
        /// four names.
        /// </summary>
        static readonly string[] Gear = { "Chestplate", "Heavy Chestplate", "Helmet", "Heavy Helmet" };
        /// <summary>
        /// The Attachments Menu gets one button per name, in this order; these names are also built
        /// as attachment items.
        /// </summary>
        static readonly string[] Attachments = { "Acog", "Red Dot", "Scope", "Holographic", "Silencer" };
        /// <summary>
        /// Items with these names go to the item manager's rare list and every other item to the
        /// common list, so renaming an item moves it between the two.
        /// </summary>
        static readonly string[] Rare = { "Sniper Rifle", "As Val", "Heavy Chestplate", "Heavy Helmet", "Acog", "Scope", "Silencer" };

        /// <summary>
        /// Creates a plain object, optionally under a parent. The local position is set after
        /// parenting, so it is measured from the parent. Active state is applied last.
        /// </summary>
        static GameObject Obj(string name, GameObject parent, Vector3 localPosition = default, bool active = true)
        {
            GameObject o = new GameObject(name);
            // Passing false keeps the local transform rather than the world one, so the position
            // set next stays relative to the parent.
            if (parent != null) o.transform.SetParent(parent.transform, false);
            o.transform.localPosition = localPosition;
            o.SetActive(active);
            return o;
        }

        /// <summary>
        /// Creates a UI object with a RectTransform and places it by anchoredPosition; panel tags
        /// it so Show lists it while it is active.
        /// </summary>
        static GameObject Ui(string name, GameObject parent, float x = 0, float y = 0, bool panel = false, bool active = true)
        {
            GameObject o = new GameObject(name, typeof(RectTransform));
            if (parent != null) o.transform.SetParent(parent.transform, false);
            ((RectTransform)o.transform).anchoredPosition = new Vector2(x, y);
            if (panel) o.tag = PanelTag;
            o.SetActive(active);
            return o;
        }

        /// <summary>
        /// A UI object carrying a Text with the given starting text; Show prints its name and text
        /// while it and its parents are active.
        /// </summary>
        static Text Label(string name, GameObject parent, string text = "")
        {
            Text t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>
        /// Adds a component, runs the optional setter on it and returns it, so a scene field can be
        /// filled and configured in one expression.
        /// </summary>
        static T With<T>(this GameObject o, Action<T> set = null) where T : Component
        {
            T c = o.AddComponent<T>();
            set?.Invoke(c);
            return c;
        }

        /// <summary>
        /// Builds new Material objects on each call, so the loadout and the world weapons of one
        /// scene never share material instances.
        /// </summary>
        static Material[] Skins(string weapon) => SkinNames[weapon].Select(s => new Material(s)).ToArray();

        /// <summary>
        /// Objects are named so script commands can reach them by name. The names repeat: each
        /// weapon name is used both for a display model and for a skins panel, so Find takes the
        /// first active one.
        /// </summary>
        public static void BuildMenu()
        {
            // Menu scripts and their helpers share one untagged root, so Show ends its Menu report
            // after the panels and labels.
            GameObject manager = Obj("Manager", null);
            MenuManager menu = manager.With<MenuManager>();
            LoadoutManager loadout = manager.With<LoadoutManager>();
            manager.With<IAPManager>();
            manager.With<AudioSource>();
            menu.buttonClickSound = new AudioClip("Button Click");

            GameObject canvas = Ui("Canvas", null);
            // Connection starts active with a "Connecting..." status and Menu starts hidden, so
            // only the connection panel is visible until the game switches panels.
            menu.connection = Ui("Connection", canvas, panel: true);
            menu.networkStatusText = Label("Network Status", menu.connection, "Connecting...");
            menu.menu = Ui("Menu", canvas, panel: true, active: false);
            menu.bcCoins = Label("Coins", menu.menu);

            // Main Menu is created active but stays hidden while its Menu parent is inactive; the
            // stat labels start empty.
            menu.mainMenu = Ui("Main Menu", menu.menu, panel: true);
            menu.matchesWonValue = Label("Matches Won", menu.mainMenu);
            menu.matchesLossValue = Label("Matches Loss", menu.mainMenu);
            menu.playersKilledValue = Label("Players Killed", menu.mainMenu);
            menu.headshotsKilledValue = Label("Headshots", menu.mainMenu);
            menu.info = Label("Info", menu.mainMenu);

            // Settings, Loadout and Shop start inactive; their input field and sliders can be set
            // only once their panel and its parents are active.
            menu.settings = Ui("Settings", menu.menu, panel: true, active: false);
            // Typed values reach this field through the script's set command under the name
            // Username.
            menu.usernameField = Ui("Username", menu.settings).With<InputField>();
            menu.graphicsQualitySlider = Ui("Graphics Quality", menu.settings).With<Slider>();
            menu.graphicsQualityValue = Label("Graphics Quality Value", menu.settings);
            menu.lookSensitivitySlider = Ui("Look Sensitivity", menu.settings).With<Slider>();
            menu.lookSensitivityValue = Label("Look Sensitivity Value", menu.settings);
            menu.renderingDistanceSlider = Ui("Rendering Distance", menu.settings).With<Slider>();
            menu.renderingDistanceValue = Label("Rendering Distance Value", menu.settings);
            menu.resolutionScaleSlider = Ui("Resolution Scale", menu.settings).With<Slider>();
            menu.resolutionScaleValue = Label("Resolution Scale Value", menu.settings);

            menu.loadout = Ui("Loadout", menu.menu, panel: true, active: false);
            GameObject display = Obj("Weapon Display", menu.loadout);
            display.With<RotateGesture>();
            GameObject skins = Ui("Skins", menu.loadout);
            // Weapon models and skin panels are built from WeaponNames, so index i in both arrays
            // is the same weapon; all start inactive.
            loadout.weapons = WeaponNames.Select(n => Obj(n, display, active: false)).ToArray();
            loadout.weaponSkins = WeaponNames.Select(n => Ui(n, skins, panel: true, active: false)).ToArray();
            // Each model is tagged as a panel and starts with its own material named Default, so
            // Show names the material of whichever model is visible.
            MeshRenderer[] meshes = loadout.weapons.Select(w => { w.tag = PanelTag; return w.With<MeshRenderer>(r => r.material = new Material("Default")); }).ToArray();
            (loadout.akMesh, loadout.akSkins) = (meshes[0], Skins("Ak-47"));
            (loadout.M16Mesh, loadout.M16Skins) = (meshes[1], Skins("M-16"));
            (loadout.umpMesh, loadout.umpSkins) = (meshes[2], Skins("Ump-45"));
            (loadout.sniperRifleMesh, loadout.sniperRifleSkins) = (meshes[3], Skins("Sniper Rifle"));
            (loadout.m1911Mesh, loadout.m1911Skins) = (meshes[4], Skins("M1911"));
            (loadout.shotgunMesh, loadout.shotgunSkins) = (meshes[5], Skins("Shotgun"));
            (loadout.revolverMesh, loadout.revolverSkins) = (meshes[6], Skins("Revolver"));
            (loadout.sksMesh, loadout.sksSkins) = (meshes[7], Skins("Sks"));
            (loadout.asValMesh, loadout.asValSkins) = (meshes[8], Skins("As Val"));
            // Buy and Equip start hidden. The Buy button holds an empty Price label that Show
            // prints only while the button is active.
            loadout.buyButton = Ui("Buy Button", menu.loadout, panel: true, active: false);
            loadout.buyButton.With<Button>();
            Label("Price", loadout.buyButton);
            loadout.equipButton = Ui("Equip Button", menu.loadout, panel: true, active: false);
            loadout.equipButton.With<Button>();

            menu.shop = Ui("Shop", menu.menu, panel: true, active: false);
            // The free-coins banner hangs off the canvas itself, not the Menu panel, so it can
            // show while Menu is hidden.
            menu.freeCoinsBanner = Ui("Free Coins Banner", canvas, panel: true, active: false);
        }

        /// <summary>
        /// The HUD, terrain and towns come before the templates; towns need the terrain to sample
        /// heights. The player and bot templates come last because they reference the items,
        /// bullets, effects and death objects built before them.
        /// </summary>
        public static void BuildWorld()
        {
            GameObject managerObject = Obj("Manager", null);
            // The Manager tag is how Program.Show finds the GameManager, and through it the local
            // player.
            managerObject.tag = "Manager";
            GameManager manager = managerObject.With<GameManager>();
            ControlManager control = managerObject.With<ControlManager>();
            managerObject.With<BotManager>();
            ItemManager itemManager = managerObject.With<ItemManager>();
            MapManager map = managerObject.With<MapManager>();
            EquipmentManager equipment = managerObject.With<EquipmentManager>();
            managerObject.With<ScreenResolutionManager>();
            managerObject.With<Status>();
            managerObject.With<AudioSource>();
            manager.hitPlayerSound = new AudioClip("Hit");
            manager.hitPlayerHeadshotSound = new AudioClip("Headshot");
            manager.painSound = new AudioClip("Pain");
            // Spawn points are an empty array here.
            manager.spawnPoints = new Transform[0];

            BuildHud(manager, control, map, equipment);
            Terrain terrain = BuildTerrain();
            BuildTowns(terrain);

            // The templates' parent is inactive, so every template under it is inactive in the
            // hierarchy and is skipped by Find and by Show's active-object lists.
            GameObject prefabs = Obj("Prefabs", null, active: false);
            // The four bullet-hole templates share one setup, an AudioSource and a BulletParticle
            // with impact, far-impact and snap clips; only the names differ.
            Dictionary<string, GameObject> effects = new[] { "Bullet Hole", "Dirt Bullet Hole", "Concrete Bullet Hole", "Metal Bullet Hole" }
                .ToDictionary(n => n, n =>
                {
                    GameObject hole = Obj(n, prefabs);
                    hole.With<AudioSource>();
                    hole.With<BulletParticle>(p => (p.bulletImpactSound, p.bulletImpactFarSound, p.bulletSnapSound) = (new AudioClip("Impact"), new AudioClip("Far Impact"), new AudioClip("Snap")));
                    return hole;
                });
            // Blood is added afterwards as a bare object, because the bullets, weapons and bot
            // weapons look up all five keys in this table.
            effects["Blood"] = Obj("Blood", prefabs);
            GameObject bullet = BuildBullet(prefabs, "Bullet", Bullet.BulletType.Normal, effects);
            // Two bullet templates differ only in type; BuildPlayer gives the piercing one to the
            // Sniper Rifle and the normal one to every other weapon.
            GameObject piercingBullet = BuildBullet(prefabs, "Piercing Bullet", Bullet.BulletType.Piercing, effects);
            GameObject shell = Obj("Empty Shell", prefabs);
            shell.With<Rigidbody>();
            shell.With<Collider>(c => c.size = new Vector3(0.02f, 0.02f, 0.05f));
            GameObject tracer = Obj("Bullet Tracer", prefabs);
            tracer.With<BulletTracer>(t => (t.speed, t.lifeTime) = (400, 0.3f));
            GameObject dead = Obj("Dead Bot", prefabs);
            dead.With<MeshRenderer>();
            GameObject deathCamera = Obj("Death Camera", prefabs);
            deathCamera.With<Camera>();
            deathCamera.With<DeathCamera>();
            deathCamera.With<Rigidbody>();
            deathCamera.With<BloomOptimized>();
            deathCamera.With<VignetteAndChromaticAberration>();
            manager.gas = Obj("Gas", prefabs);
            manager.gas.tag = "Gas";
            // The gas template is scaled to 600 by 500 by 600 and carries a collider.
            manager.gas.transform.localScale = new Vector3(600, 500, 600);
            manager.gas.With<Collider>();

            // Items are built in a fixed order: 9 weapons, 4 gear pieces, the medkit, then 5
            // attachments, 19 in all. Weapon items get their gun's magazine size and the others 0.
            Item[] items = WeaponNames.Select(n => BuildItem(prefabs, n, Item.ItemType.Weapon, Guns[n].magazine))
                .Concat(Gear.Select(n => BuildItem(prefabs, n, Item.ItemType.Gear, 0)))
                .Concat(new[] { BuildItem(prefabs, "Medkit", Item.ItemType.Heal, 0) })
                .Concat(Attachments.Select(n => BuildItem(prefabs, n, Item.ItemType.Attachment, 0))).ToArray();
            // The first nine items are the weapons, in WeaponNames order, and serve as the weapon
            // pickups for both player and bot.
            Item[] weaponItems = items.Take(WeaponNames.Length).ToArray();
            // With the seven Rare names all present, 7 items become rare and the other 12 common;
            // an item name is in exactly one list.
            itemManager.items = items.Where(i => !Rare.Contains(i.itemName)).ToArray();
            itemManager.rareItems = items.Where(i => Rare.Contains(i.itemName)).ToArray();

            manager.player = BuildPlayer(prefabs, items, weaponItems, deathCamera, bullet, piercingBullet, shell, effects);
            manager.bot = BuildBot(prefabs, items, weaponItems, dead, tracer, effects);
        }

        /// <summary>
        /// Builds the canvas and fills GameManager, ControlManager, MapManager and EquipmentManager
        /// fields with its objects. Hidden panels start inactive; overlays that must exist but
        /// start invisible have alpha 0 instead.
        /// </summary>
        static void BuildHud(GameManager manager, ControlManager control, MapManager map, EquipmentManager equipment)
        {
            GameObject canvas = Ui("Canvas", null);
            GameObject hud = manager.hud = Ui("HUD", canvas, panel: true);
            manager.healthBar = Ui("Health Bar", hud).With<Slider>();
            manager.healthBarFill = Ui("Health Bar Fill", manager.healthBar.gameObject).With<Image>();
            manager.weaponNameText = Label("Weapon Name", hud);
            manager.weaponAmmoText = Label("Weapon Ammo", hud);
            manager.playersAliveCount = Label("Players Alive", hud);
            manager.playersKilledCount = Label("Kills", hud);
            manager.killFeed = Label("Kill Feed", hud);
            manager.killFeedAnimator = manager.killFeed.gameObject.With<Animator>();
            manager.medkitCountText = Label("Medkit Count", hud);
            // The pain overlay starts fully transparent black.
            manager.painImage = Ui("Pain", canvas).With<Image>(i => i.color = new Color(0, 0, 0, 0));

            // Crosshair, hit marker and damage indicator share the anchored position (960, 540).
            GameObject crosshair = Ui("Crosshair", hud, 960, 540, panel: true);
            crosshair.With<CanvasGroup>();
            // The crosshair gets damping 10 and a radius range of 20 to 60, the same range every
            // player weapon gets as crosshairRange.
            manager.crosshair = crosshair.With<Crosshair>(c => (c.damping, c.radiusRange) = (10, new Vector2(20, 60)));
            foreach (string arm in new[] { "Top", "Left", "Right", "Bottom" }) Ui(arm, crosshair).With<Image>();
            manager.hitMarker = Ui("Hit Marker", hud, 960, 540, panel: true, active: false);
            manager.hitMarker.With<Image>();
            manager.damageIndicator = (RectTransform)Ui("Damage Indicator", hud, 960, 540).transform;
            // The damage indicator is active but starts at alpha 0 through its CanvasGroup.
            manager.damageIndicator.gameObject.With<CanvasGroup>(g => g.alpha = 0);
            // The pick-up and attachments buttons start hidden. Pick Up carries an empty label for
            // the item text.
            manager.pickUp = Ui("Pick Up Button", hud, 1200, 400, panel: true, active: false);
            manager.pickUp.With<Button>();
            manager.pickUpText = Label("Pick Up Text", manager.pickUp);
            manager.attachments = Ui("Attachments Button", hud, 1800, 900, panel: true, active: false);
            manager.attachments.With<Button>();

            GameObject joystick = Ui("Joystick", hud, 300, 300);
            // The joystick is active at alpha 0, 200 by 200 in size, with a Knob child.
            joystick.With<CanvasGroup>(g => g.alpha = 0);
            control.joystick = (RectTransform)joystick.transform;
            control.joystick.sizeDelta = new Vector2(200, 200);
            Ui("Knob", joystick);

            GameObject minimap = Ui("Minimap", hud, 1750, 900);
            map.miniMap = (RectTransform)Ui("Minimap Image", minimap).transform;
            // The minimap safe-area marker sits under the minimap image, so moving the image also
            // moves the marker.
            map.miniMapSafeAreaMarker = (RectTransform)Ui("Minimap Safe Area Marker", map.miniMap.gameObject).transform;
            map.miniMapSafeAreaMarker.gameObject.With<Image>();

            var buttons = new (string name, float x, float y)[]
            {
                ("Fire Button", 1700, 300), ("Aim Button", 1800, 500), ("Jump Button", 1750, 150), ("Crouch Button", 1600, 150),
                ("Reload Button", 1500, 300), ("Switch Button", 1500, 800), ("Medkit Button", 1400, 150),
            };
            // Each customizable button records the GameManager and a default position equal to
            // where it is first placed, e.g. Fire Button at (1700, 300).
            manager.customizableHudButtons = buttons.Select(b =>
            {
                GameObject button = Ui(b.name, hud, b.x, b.y);
                button.With<Button>();
                button.With<CustomizableButton>(c => (c.manager, c.defaultPosition) = (manager, new Vector2(b.x, b.y)));
                return button;
            }).ToArray();

            // Pause, map, equipment and attachments screens hang from the canvas rather than the
            // HUD and start inactive.
            manager.pause = Ui("Pause", canvas, panel: true, active: false);
            manager.map = Ui("Map", canvas, panel: true, active: false);
            map.map = (RectTransform)Ui("Map Image", manager.map).transform;
            // Both markers are children of the full-map image, so they are placed relative to the
            // map.
            map.playerMarker = (RectTransform)Ui("Player Marker", map.map.gameObject).transform;
            map.safeAreaMarker = (RectTransform)Ui("Safe Area Marker", map.map.gameObject).transform;
            map.safeAreaMarker.gameObject.With<Image>();

            manager.equipment = Ui("Equipment", canvas, panel: true, active: false);
            equipment.chestplateIcon = Ui("Chestplate Icon", manager.equipment, panel: true, active: false);
            equipment.heavyChestplateIcon = Ui("Heavy Chestplate Icon", manager.equipment, panel: true, active: false);
            equipment.helmetIcon = Ui("Helmet Icon", manager.equipment, panel: true, active: false);
            equipment.heavyHelmetIcon = Ui("Heavy Helmet Icon", manager.equipment, panel: true, active: false);

            manager.attachmentsMenu = Ui("Attachments Menu", canvas, panel: true, active: false);
            // One inactive button per attachment name, in the Attachments order, named after the
            // attachment.
            manager.attachmentsButtons = Attachments.Select(n =>
            {
                GameObject button = Ui(n, manager.attachmentsMenu, panel: true, active: false);
                button.With<Button>();
                return button;
            }).ToArray();

            manager.saveHudButton = Ui("Save HUD Button", canvas, panel: true, active: false);
            manager.resetHudButton = Ui("Reset HUD Button", canvas, panel: true, active: false);
            manager.customizationHint = Ui("Customization Hint", canvas, panel: true, active: false);
            // The hint text is set now but appears only when its inactive panel is turned on.
            manager.customizationHint.With<Text>(t => t.text = "Drag the buttons to move them");

            // The end-match panel starts both inactive and at alpha 0; its five labels start
            // empty.
            manager.endMatch = Ui("End Match", canvas, panel: true, active: false);
            manager.endMatch.With<CanvasGroup>(g => g.alpha = 0);
            manager.endMatchUsernameText = Label("End Match Username", manager.endMatch);
            manager.endMatchPlaceText = Label("End Match Place", manager.endMatch);
            manager.endMatchText = Label("End Match Text", manager.endMatch);
            manager.endMatchPlayersKilledText = Label("End Match Players Killed", manager.endMatch);
            manager.endMatchCoinsText = Label("End Match Coins", manager.endMatch);
        }

        // An island of hills spanning -400..400, a low band for beaches at its rim and a plateau
        // with cliffs.
        static float IslandHeight(float x, float z)
        {
            // A gentle wave of about 12 to 28 m. At the centre, x = z = 0, sin(0) = 0, so the
            // height is 20.
            float h = 20 + 8 * (float)(Math.Sin(x / 53) * Math.Cos(z / 47));
            float r = Mathf.Sqrt(x * x + z * z);
            // Beyond radius 300 the height is pulled toward 2 m. At r = 330 it is halfway, since
            // (330 - 300) / 60 = 0.5; from r = 360 outward it is exactly 2, as Mathf.Lerp clamps t
            // to 1.
            if (r > 300) h = Mathf.Lerp(h, 2, (r - 300) / 60);
            // The plateau box (x from 100 to 180, z from -60 to 20) is raised by a flat 25 m, so
            // its edges are sudden steps.
            if (x > 100 && x < 180 && z > -60 && z < 20) h += 25;
            return h;
        }

        static Terrain BuildTerrain()
        {
            // The terrain is placed at (-400, 0, -400) and sized 800 wide, so it covers -400 to
            // 400 on x and z, the range IslandHeight is sampled over.
            GameObject o = Obj("Terrain", null, new Vector3(-400, 0, -400));
            o.tag = "Terrain";
            o.layer = GroundLayer;
            // The size's height of 100 is the scale for the normalized heights below; a sample of
            // 20 m is stored as 0.2.
            TerrainData data = new TerrainData { size = new Vector3(800, 100, 800) };
            const int resolution = 129;
            float[,] heights = new float[resolution, resolution];
            for (int y = 0; y < resolution; y++)
                for (int x = 0; x < resolution; x++)
                    heights[y, x] = IslandHeight(-400 + x * 800f / (resolution - 1), -400 + y * 800f / (resolution - 1)) / data.size.y;
            data.SetHeights(0, 0, heights);
            data.SetAlphamapSize(128, 5);
            data.SetDetailLayerCount(1);
            data.SetDetailResolution(128, 8);
            // The 60 trees are placed from modular sequences on the 0 to 1 terrain scale; tree 1
            // sits at (0.37, 0, 0.61). i * 37 % 100 repeats every 100, so no two of the 60 share
            // an x.
            data.treeInstances = Enumerable.Range(0, 60).Select(i => new TreeInstance { position = new Vector3(i * 37 % 100 / 100f, 0, i * 61 % 100 / 100f) }).ToArray();
            Terrain terrain = o.With<Terrain>(t => t.terrainData = data);
            o.With<TerrainCollider>();
            o.With<TerrainSurface>();
            o.With<Utility>();
            // Generation settings use a 0.5 mask threshold and blank 128 by 128 surface and road
            // textures; every Generate flag and UpdateTrees is switched on.
            o.With<TerrainGeneration>(g =>
            {
                (g.beachHeight, g.beachSize, g.cliffSteepness, g.detailGrassDensity, g.treeHeight, g.maskTreshold) = (6, 2, 40, 8, 8, 0.5f);
                (g.surfaceMask, g.roadMap) = (new Texture2D(128, 128), new Texture2D(128, 128));
                g.GenerateSplatMap = g.GenerateRoadSplatMap = g.GenerateDetailMap = g.UpdateTrees = true;
            });
            return terrain;
        }

        /// <summary>
        /// Creates five tagged towns and eight tagged item spawn points around each.
        /// </summary>
        static void BuildTowns(Terrain terrain)
        {
            // One town at the centre and four at (±200, ±200), each raised to the terrain height
            // at its centre.
            Vector2[] towns = { new Vector2(0, 0), new Vector2(-200, -200), new Vector2(200, -200), new Vector2(-200, 200), new Vector2(200, 200) };
            foreach (Vector2 t in towns)
            {
                GameObject town = Obj("Town", null, new Vector3(t.x, terrain.SampleHeight(new Vector3(t.x, 0, t.y)), t.y));
                town.tag = "Town";
                for (int i = 0; i < 8; i++)
                {
                    // Points are 45 degrees apart on a 12 m circle: i = 0 lies 12 m toward +z, i =
                    // 2 lies 12 m toward +x.
                    Vector3 p = new Vector3(t.x + 12 * (float)Math.Sin(i * Math.PI / 4), 0, t.y + 12 * (float)Math.Cos(i * Math.PI / 4));
                    // Each spawn point sits 0.05 m above the sampled terrain height at its own
                    // spot.
                    p.y = terrain.SampleHeight(p) + 0.05f;
                    GameObject point = Obj("Item Spawn Point", town);
                    point.transform.position = p;
                    point.tag = "Item Spawn Point";
                }
            }
        }

        /// <summary>
        /// Both bullet templates are built here and differ only in type; neither uses gravity.
        /// </summary>
        static GameObject BuildBullet(GameObject prefabs, string name, Bullet.BulletType type, Dictionary<string, GameObject> effects)
        {
            GameObject o = Obj(name, prefabs);
            o.layer = BulletLayer;
            o.With<Rigidbody>(r => r.useGravity = false);
            o.With<Collider>(c => c.size = new Vector3(0.1f, 0.1f, 0.1f));
            // The bullet lasts 2 s and its mask covers ground and hitboxes (1025). It shares the
            // five effect templates and gets a Halo child; the piercing count of 2 is set on both
            // bullet types.
            o.With<Bullet>(b =>
            {
                (b.bulletType, b.lifeTime, b.layerMask) = (type, 2, (1 << GroundLayer) | (1 << HitboxLayer));
                (b.bulletHole, b.dirtBulletHole, b.concreteBulletHole, b.metalBulletHole, b.blood) =
                    (effects["Bullet Hole"], effects["Dirt Bullet Hole"], effects["Concrete Bullet Hole"], effects["Metal Bullet Hole"], effects["Blood"]);
                b.halo = Obj("Halo", o).transform;
                (b.maxPiercingCount, b.piercingDirectionChangeFactor, b.farImpactTime) = (2, 0.5f, 1);
            });
            return o;
        }

        /// <summary>
        /// Every item is tagged Item and put on the item layer; only weapon items get a WeaponItem.
        /// </summary>
        static Item BuildItem(GameObject prefabs, string name, Item.ItemType type, int magazine)
        {
            GameObject o = Obj(name, prefabs);
            o.tag = "Item";
            o.layer = ItemLayer;
            // The box is 0.3 high with its centre 0.15 up, so it rests on the item's origin.
            o.With<Collider>(c => (c.center, c.size) = (new Vector3(0, 0.15f, 0), new Vector3(0.8f, 0.3f, 0.8f)));
            o.With<MeshRenderer>();
            Item item = o.With<Item>(i => (i.itemType, i.itemName) = (type, name));
            // A weapon item starts with a full magazine and twice that in reserve; an Ak-47 item
            // holds 30 and 60.
            if (type == Item.ItemType.Weapon) o.With<WeaponItem>(w => (w.currentMagazine, w.totalBullets) = (magazine, magazine * 2));
            return item;
        }

        /// <summary>
        /// Builds the local player template: movement and look scripts on the body, a camera 0.7 m
        /// up holding pickup, effects and the weapon set, plus a parachute and arms.
        /// </summary>
        static GameObject BuildPlayer(GameObject prefabs, Item[] items, Item[] weaponItems, GameObject deathCamera,
            GameObject bullet, GameObject piercingBullet, GameObject shell, Dictionary<string, GameObject> effects)
        {
            GameObject o = Obj("Player", prefabs);
            o.tag = "Player";
            o.layer = PlayerLayer;
            o.With<CharacterController>();
            // The player starts at 100 health and receives all 19 items and the death camera
            // template.
            Player player = o.With<Player>(p => (p.health, p.items, p.deathCamera, p.pickupSound) = (100, items, deathCamera, new AudioClip("Pickup")));
            Look look = o.With<Look>(l => (l.swayAmount, l.swaySmooth) = (2, 6));
            // Movement is limited to 395 on each axis, inside the terrain's 400 edge.
            Movement movement = o.With<Movement>(m =>
            {
                (m.walkSpeed, m.crouchSpeed, m.runSpeed, m.jumpSpeed) = (4, 2, 7, 6);
                (m.gravity, m.parachuteSpeed, m.parachuteGravity, m.limit) = (20, 30, 2, new Vector2(395, 395));
            });
            Parachute parachute = o.With<Parachute>(p => p.parachuteSound = new AudioClip("Parachute"));
            o.With<Footsteps>(f =>
            {
                (f.walkRate, f.runRate) = (0.5f, 0.35f);
                f.grassSteps = new[] { new AudioClip("Grass Step 1"), new AudioClip("Grass Step 2") };
                f.concreteSteps = new[] { new AudioClip("Concrete Step 1"), new AudioClip("Concrete Step 2") };
            });
            o.With<AudioSource>();

            GameObject camera = player.playerCamera = Obj("Player Camera", o, new Vector3(0, 0.7f, 0));
            camera.With<Camera>();
            camera.With<PlayerCamera>(c => c.fov = 60);
            // Pickup reaches 3 m and its mask covers ground and items (2049).
            camera.With<Pickup>(p => (p.range, p.layer) = (3, (1 << GroundLayer) | (1 << ItemLayer)));
            camera.With<BloomOptimized>();
            camera.With<VignetteAndChromaticAberration>();
            GameObject weapons = player.playerWeapons = Obj("Weapons", camera);
            WeaponsManager weaponsManager = weapons.With<WeaponsManager>(w => w.weaponPickups = weaponItems);
            Animator animator = weapons.With<Animator>();
            // One weapon per name, in WeaponNames order, sharing the weapons Animator; only the
            // Sniper Rifle gets the piercing bullet.
            weaponsManager.weapons = WeaponNames.Select(n => BuildWeapon(weapons, n, animator, n == "Sniper Rifle" ? piercingBullet : bullet, shell, effects)).ToArray();
            player.weaponCamera = Obj("Weapon Camera", camera).With<Camera>();
            parachute.parachute = Obj("Parachute", o, new Vector3(0, 3, 0));
            parachute.arms = Obj("Arms", o);
            // The arms follow the player camera's rotation.
            parachute.arms.With<FollowRotation>(f => (f.bone, f.targetBone) = (parachute.arms.transform, camera.transform));

            (look.playerCamera, look.playerWeapons) = (camera.transform, weapons.transform);
            // Reticles are gathered from each weapon's direct children; only the four sight
            // objects carry one, so this gives 9 × 4 = 36, weapon by weapon.
            look.reticles = weaponsManager.weapons.SelectMany(w => w.transform.Cast<Transform>())
                .Select(t => t.GetComponent<Reticle>()).Where(r => r != null).ToArray();
            movement.weaponsAnimator = animator;
            return o;
        }

        /// <summary>
        /// Builds one inactive player weapon from its Guns entry; the first skin becomes the
        /// model's material and the WeaponSkinManager gets the whole skin set.
        /// </summary>
        static GameObject BuildWeapon(GameObject parent, string name, Animator animator, GameObject bullet, GameObject shell, Dictionary<string, GameObject> effects)
        {
            var gun = Guns[name];
            // Pistols and the Shotgun get no silencer and attachments false; every other weapon
            // gets both.
            bool attachments = !PistolsAndShotgun.Contains(name);
            GameObject o = Obj(name, parent, active: false);
            Material[] skins = Skins(name);
            MeshRenderer model = Obj("Model", o).With<MeshRenderer>(r => r.material = skins[0]);
            // Every weapon, pistols included, gets four inactive sight objects with reticles; the
            // iron sights are created active.
            GameObject Sight(string sight)
            {
                GameObject s = Obj(sight, o, active: false);
                s.With<Reticle>(r => (r.reticleMaterial, r.offsetLimit, r.factor, r.damping) = (new Material("Reticle"), new Vector2(-0.2f, 0.2f), 0.002f, 10));
                return s;
            }
            // Spread is 0.06 for type 2 (the Shotgun) and 0.01 otherwise. Range, bullet speed 300
            // and the recoil and aim values are shared by all weapons.
            o.With<Weapon>(w =>
            {
                (w.type, w.range, w.rateOfFire, w.damage, w.force) = ((Weapon.WeaponType)gun.type, 300, gun.rate, gun.damage, 10);
                (w.shotSound, w.silencedShotSound, w.reloadSound) = (new AudioClip(name + " Shot"), new AudioClip("Silenced Shot"), new AudioClip("Reload"));
                w.layer = (1 << GroundLayer) | (1 << HitboxLayer);
                (w.bulletHole, w.dirtBulletHole, w.concreteBulletHole, w.metalBulletHole, w.blood) =
                    (effects["Bullet Hole"], effects["Dirt Bullet Hole"], effects["Concrete Bullet Hole"], effects["Metal Bullet Hole"], effects["Blood"]);
                (w.recoil, w.spread, w.magazineSize, w.reloadTime) = (new Vector2(0.5f, 1), gun.type == 2 ? 0.06f : 0.01f, gun.magazine, gun.reload);
                (w.recoilFactor, w.recoilHeightCorrectionFactor) = (new Vector2(0.02f, 0.05f), 1);
                (w.weapon, w.aimPosition, w.attachmentsAimPosition) = (o.transform, new Vector3(0, -0.05f, 0.1f), new Vector3(0, -0.07f, 0.1f));
                (w.aimFov, w.fixedFov, w.aimDamping, w.weaponAnimator) = (40, 45, 10, animator);
                (w.acogSight, w.redDotSight, w.scopeSight, w.holographicSight) = (Sight("Acog Sight"), Sight("Red Dot Sight"), Sight("Scope Sight"), Sight("Holographic Sight"));
                w.silencer = attachments ? Obj("Silencer", o, active: false) : null;
                w.ironSights = Obj("Iron Sights", o);
                // The muzzle flash starts with its renderer disabled.
                w.muzzleFlash = Obj("Muzzle Flash", o).With<MeshRenderer>(r => r.enabled = false);
                (w.bullet, w.bulletSpeed, w.emptyShell, w.shellEjectForce) = (bullet, 300, shell, 0.05f);
                w.shellEjectionPort = Obj("Shell Port", o).transform;
                (w.crosshairRange, w.crosshairFactor, w.attachments) = (new Vector2(20, 60), 5, attachments);
            });
            o.With<AudioSource>();
            // The skin manager gets the same material array whose first entry the model already
            // uses.
            o.With<WeaponSkinManager>(s => (s.skins, s.weaponMesh, s.weaponName) = (skins, model, name));
            return o;
        }

        /// <summary>
        /// Builds the bot template: a character controller with hitbox children, armour that starts
        /// hidden, a parachute and its own weapon set.
        /// </summary>
        static GameObject BuildBot(GameObject prefabs, Item[] items, Item[] weaponItems, GameObject dead, GameObject tracer, Dictionary<string, GameObject> effects)
        {
            GameObject o = Obj("Bot", prefabs);
            // Bots share the Player tag with the local player, so Show lists them together, but
            // they sit on the bot layer.
            o.tag = "Player";
            o.layer = BotLayer;
            o.With<CharacterController>();
            // Bots start at 100 health, receive all 19 items and use the Dead Bot template as
            // their dead replacement.
            Bot bot = o.With<Bot>(b => (b.health, b.items, b.deadReplacement) = (100, items, dead));
            BotControllerOptimized controller = o.With<BotControllerOptimized>(c =>
            {
                (c.walkSpeed, c.runSpeed, c.crouchSpeed, c.jumpSpeed) = (3, 6, 1.5f, 5);
                (c.gravity, c.parachuteSpeed, c.parachuteGravity, c.limit, c.layerMask) = (20, 30, 2, new Vector2(395, 395), 1 << GroundLayer);
            });
            Parachute parachute = o.With<Parachute>(p => p.parachuteSound = new AudioClip("Parachute"));
            // Bots use one Animator on the body, stored on the controller.
            controller.animator = o.With<Animator>();
            o.With<AudioSource>();

            GameObject Hitbox(string name, GameObject parent, Vector3 position, Vector3 size)
            {
                GameObject h = Obj(name, parent, position);
                h.layer = HitboxLayer;
                h.With<Collider>(c => c.size = size);
                return h;
            }
            bot.characterMesh = Obj("Character Mesh", o).With<MeshRenderer>();
            (bot.defaultMaterial, bot.injuredMaterial) = (new Material("Character"), new Material("Injured Character"));
            // The spine has its own collider on the hitbox layer, and its Middle Spine child
            // repeats the same box size.
            GameObject spine = Obj("Spine", o);
            spine.layer = HitboxLayer;
            spine.With<Collider>(c => (c.center, c.size) = (new Vector3(0, 0.4f, 0), new Vector3(0.5f, 0.4f, 0.3f)));
            controller.spine = spine.transform;
            GameObject middle = Hitbox("Middle Spine", spine, Vector3.zero, new Vector3(0.5f, 0.4f, 0.3f));
            // The head hitbox is 0.75 m above the spine.
            GameObject head = Hitbox("Head", spine, new Vector3(0, 0.75f, 0), new Vector3(0.3f, 0.3f, 0.3f));
            Hitbox("Left Leg", o, new Vector3(-0.12f, -0.4f, 0), new Vector3(0.25f, 0.4f, 0.25f));
            Hitbox("Right Leg", o, new Vector3(0.12f, -0.4f, 0), new Vector3(0.25f, 0.4f, 0.25f));
            Hitbox("Left Knee", o, new Vector3(-0.12f, -0.8f, 0), new Vector3(0.25f, 0.4f, 0.25f));
            Hitbox("Right Knee", o, new Vector3(0.12f, -0.8f, 0), new Vector3(0.25f, 0.4f, 0.25f));
            // Chestplates hang under Middle Spine and helmets under Head; all start inactive.
            bot.chestPlate = Obj("Chestplate", middle, active: false);
            bot.heavyChestPlate = Obj("Heavy Chestplate", middle, active: false);
            bot.helmet = Obj("Helmet", head, active: false);
            bot.heavyHelmet = Obj("Heavy Helmet", head, active: false);
            bot.injuredParticle = Obj("Injured Particle", o, active: false);
            parachute.parachute = Obj("Parachute", o, new Vector3(0, 3, 0));

            // The bot's weapons sit 0.6 m in front of the spine.
            GameObject weapons = bot.playerWeapons = Obj("Bot Weapons", spine, new Vector3(0, 0, 0.6f));
            controller.weaponsManager = weapons.With<BotWeaponManager>(m => m.weaponPickups = weaponItems);
            // Bot weapons follow WeaponNames but are simpler BotWeapons built inline, sharing the
            // tracer template and the five effect templates.
            controller.weaponsManager.weapons = WeaponNames.Select(n =>
            {
                var gun = Guns[n];
                GameObject w = Obj(n, weapons, active: false);
                // Range is 300 for the Sniper Rifle and 120 otherwise. Bots fire half as fast and
                // deal a quarter of the damage, with integer division: M-16 35 / 4 = 8, Shotgun 18
                // / 4 = 4. Reserves hold three magazines, and the mask adds the player layer
                // (1281).
                w.With<BotWeapon>(b =>
                {
                    (b.type, b.range, b.rateOfFire, b.damage, b.force) = ((BotWeapon.weaponType)gun.type, n == "Sniper Rifle" ? 300 : 120, gun.rate * 2, gun.damage / 4, 10);
                    (b.shotSound, b.reloadSound, b.layer) = (new AudioClip(n + " Shot"), new AudioClip("Reload"), (1 << GroundLayer) | (1 << PlayerLayer) | (1 << HitboxLayer));
                    (b.bulletHole, b.dirtBulletHole, b.concreteBulletHole, b.metalBulletHole, b.blood) =
                        (effects["Bullet Hole"], effects["Dirt Bullet Hole"], effects["Concrete Bullet Hole"], effects["Metal Bullet Hole"], effects["Blood"]);
                    (b.spread, b.magazineSize, b.totalBullets, b.reloadTime) = (0.05f, gun.magazine, gun.magazine * 3, gun.reload);
                    (b.muzzleFlash, b.bulletTracer) = (Obj("Muzzle Flash", w).With<MeshRenderer>(r => r.enabled = false), tracer);
                    b.bulletSpawn = Obj("Bullet Spawn", w).transform;
                });
                w.With<AudioSource>();
                w.With<AudioLowPassFilter>();
                return w;
            }).ToArray();
            return o;
        }
    }
}

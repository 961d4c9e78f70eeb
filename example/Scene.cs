// The start's scene: what Unity's scene and prefabs hold, built in code. Art and sound are blank
// placeholders; the numbers are plain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Canvas;
using Enemy;
using Game;
using Level;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Weapon;

public static class Scene
{
    /// <summary>
    /// Layer numbers given to shots, the player and enemies below; they matter only through the
    /// IgnoreLayerCollision pairs at the start of Build.
    /// </summary>
    const int PlayerLayer = 8, PlayerShotLayer = 9, EnemyLayer = 10, EnemyShotLayer = 11;

    // Prefabs are kept under an inactive root, so they never wake, update or get found.
    static readonly GameObject Prefabs = Root("Prefabs");

    /// <summary>
    /// A root starts inactive, so components added to it and its children get no Awake until Build
    /// activates all roots at its end, after every field has been filled.
    /// </summary>
    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A RectTransform, if asked for, goes to the constructor so it takes the place of the plain
    /// Transform; every other component is added after parenting. Detaching while inactive and
    /// reactivating under the parent leaves activeSelf true, so the child is active in the
    /// hierarchy only when its parents are, and its components wake with them.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components.Where(c => c == typeof(RectTransform)).ToArray());
        go.SetActive(false);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(true);
        foreach (var c in components.Where(c => c != typeof(RectTransform)))
            go.AddComponent(c);
        return go;
    }

    /// <summary>
    /// Sets the local position and returns the object, so calls chain, as in Child(...).At(0, 0,
    /// 0.6f).
    /// </summary>
    static GameObject At(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// An existing BoxCollider is reused, so an object given BoxCollider in Child's list (the
    /// powerup, the finish line) ends with one collider, not two; center and size are in the
    /// object's local space.
    /// </summary>
    static GameObject Box(this GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
        (box.center, box.size, box.isTrigger) = (center, size, trigger);
        return go;
    }

    /// <summary>Sets a serialized field, private ones too, as the scene file would.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!
            .SetValue(target, value);

    /// <summary>
    /// A blank asset that has only a name; Screen prints clip names, so the names are what tells
    /// them apart in the output.
    /// </summary>
    static T Named<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    /// <summary>
    /// A coloured prefab under Prefabs, used for the decals left by deaths, damage and explosions.
    /// </summary>
    static GameObject Mesh(string name, Color color)
    {
        var go = Child(Prefabs, name, typeof(Renderer));
        go.GetComponent<Renderer>().sharedMaterial = new Material { color = color };
        return go;
    }

    /// <summary>
    /// This overload makes a prefab and returns its particle system; the one below adds a particle
    /// child to an existing object and returns nothing.
    /// </summary>
    static ParticleSystem Particles(string name) => Child(Prefabs, name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    static void Particles(GameObject parent, string name) => Child(parent, name, typeof(ParticleSystem));

    /// <summary>A shot with a small box, a look and two particle children.</summary>
    static GameObject Projectile(string name, Type script, int layer)
    {
        // A 0.2 cube collider around the centre; gravity is off, so the shot is not pulled down
        // while its script moves it.
        var go = Child(Prefabs, name, script, typeof(Rigidbody), typeof(Renderer)).Box(Vector3.zero, Vector3.one * 0.2f);
        // The layer decides what the shot ignores: player shots pass through the player and each
        // other, enemy shots through enemies and each other.
        go.layer = layer;
        go.GetComponent<Rigidbody>().useGravity = false;
        Particles(go, "CollideParticles");
        Particles(go, "TrailParticles");
        var shot = go.GetComponent(script);
        // Found by the names just given in Particles, so these strings and those must match.
        Set(shot, "_collideParticleSystem", go.transform.Find("CollideParticles").GetComponent<ParticleSystem>());
        Set(shot, "_trailParticleSystem", go.transform.Find("TrailParticles").GetComponent<ParticleSystem>());
        return go;
    }

    public static void Build()
    {
        // Only these four layer pairs are ignored; player shots against enemies and enemy shots
        // against the player are left alone.
        Physics.IgnoreLayerCollision(PlayerLayer, PlayerShotLayer);
        Physics.IgnoreLayerCollision(PlayerShotLayer, PlayerShotLayer);
        Physics.IgnoreLayerCollision(EnemyLayer, EnemyShotLayer);
        Physics.IgnoreLayerCollision(EnemyShotLayer, EnemyShotLayer);

        // 1. Game, sound, particles, animation and money pop texts.
        var game = Root("GameManager");
        game.AddComponent<GameManager>();

        var audio = Root("AudioManager");
        var audioManager = audio.AddComponent<AudioManager>();
        // Three music clips; the pistol, blood, currency and explosion sounds are single clips.
        audioManager.MusicAudioClips = new List<AudioClip>
            { Named<AudioClip>("Music1"), Named<AudioClip>("Music2"), Named<AudioClip>("Music3") };
        audioManager.PistolAudioClip = Named<AudioClip>("Pistol");
        audioManager.Blood1 = Named<AudioClip>("Blood1");
        audioManager.Blood2 = Named<AudioClip>("Blood2");
        audioManager.CurrencyDrop = Named<AudioClip>("CurrencyDrop");
        audioManager.explosion = Named<AudioClip>("Explosion");

        var particles = Root("ParticleManager");
        var particleManager = particles.AddComponent<ParticleManager>();
        // The two private prefab fields go through Set; basicExplosionPrefab is public and is
        // assigned directly.
        Set(particleManager, "_smallBurstDirectionalPrefab", Particles("SmallBurstDirectional"));
        Set(particleManager, "_deathExplosionPrefab", Particles("DeathExplosion"));
        particleManager.basicExplosionPrefab = Particles("BasicExplosion");

        var animator = Root("GameObjectAnimator");
        animator.AddComponent<GameObjectAnimator>();

        var pop = Root("PointPopTextManager");
        // The pop text prefab carries the world text and the PointPopText script on one object.
        pop.AddComponent<PointPopTextManager>().textPrefab =
            Child(Prefabs, "PointPopText", typeof(TextMeshPro), typeof(PointPopText)).GetComponent<PointPopText>();

        // 7. The canvas comes first in code, since the inventory refers to its store.
        var canvas = BuildCanvas();

        // 2. One weapon per type, each with its own numbers.
        var inventory = Root("InventoryManager");
        var inventoryManager = inventory.AddComponent<InventoryManager>();
        // Looked up by name as a direct child of the canvas, so the panel's name in BuildCanvas
        // and this Find must stay the same.
        var store = canvas.transform.Find("StoreMenuPanel");
        inventoryManager.storeMenuController = store.GetComponent<StoreMenuController>();
        // The preview controller sits on the store panel itself, beside StoreMenuController.
        var preview = store.GetComponent<WeaponPreviewController>();
        // Each weapon's numbers are, in order, cooldown, damage and range, then the same three at
        // level 3: the pistol has 0.5, 1, 10 and at level 3 0.3, 2, 12. Only the shotgun uses the
        // spread firing mode.
        foreach (var (type, mode, numbers) in new[]
                 {
                     (InventoryManager.WeaponType.Pistol, RangedWeaponController.FiringMode.Straight, new[] { 0.5f, 1f, 10f, 0.3f, 2f, 12f }),
                     (InventoryManager.WeaponType.Uzi, RangedWeaponController.FiringMode.Straight, new[] { 0.15f, 0.5f, 8f, 0.1f, 0.8f, 10f }),
                     (InventoryManager.WeaponType.Shotgun, RangedWeaponController.FiringMode.Spread, new[] { 0.8f, 3f, 6f, 0.6f, 5f, 8f }),
                     (InventoryManager.WeaponType.MachineGun, RangedWeaponController.FiringMode.Straight, new[] { 0.2f, 1f, 10f, 0.12f, 1.5f, 12f }),
                     (InventoryManager.WeaponType.Sniper, RangedWeaponController.FiringMode.Straight, new[] { 1f, 4f, 16f, 0.8f, 6f, 20f }),
                     (InventoryManager.WeaponType.Minigun, RangedWeaponController.FiringMode.Straight, new[] { 0.08f, 1f, 10f, 0.08f, 1f, 10f }),
                 })
        {
            // The weapon prefab is named after its enum value, e.g. "Uzi", and lives under the
            // inactive Prefabs root.
            var weapon = Child(Prefabs, type.ToString(), typeof(Renderer), typeof(RangedWeaponController));
            var ranged = weapon.GetComponent<RangedWeaponController>();
            (ranged.weaponType, ranged.firingMode) = (type, mode);
            (ranged.cooldown, ranged.damage, ranged.range) = (numbers[0], numbers[1], numbers[2]);
            (ranged.lvl3Cooldown, ranged.lvl3Damage, ranged.lvl3Range) = (numbers[3], numbers[4], numbers[5]);
            // Muzzle and flash both sit 0.6 in front of the weapon's origin, along local z.
            Set(ranged, "_muzzle", Child(weapon, "Muzzle").At(0, 0, 0.6f).transform);
            var flash = Child(weapon, "MuzzleFlash", typeof(ParticleSystem), typeof(MuzzleFlashParticleSystem)).At(0, 0, 0.6f);
            Set(ranged, "_muzzleFlash", flash.GetComponent<MuzzleFlashParticleSystem>());
            // Each weapon gets its own shot prefab on the player shot layer, named after the
            // weapon, e.g. "SniperShot".
            Set(ranged, "_playerBallisticProjectilePrefab",
                Projectile(type + "Shot", typeof(PlayerBallisticProjectile), PlayerShotLayer).GetComponent<PlayerBallisticProjectile>());
            inventoryManager.weaponPrefabs.Add(new InventoryManager.WeaponPrefab
                { weaponType = type, weaponPrefab = weapon, weaponButtonSprite = Named<Sprite>(type.ToString()) });
            preview.weaponPreviewModels.Add(new WeaponPreviewController.WeaponPreview
                { weaponType = type, weaponPreviewModel = Child(Prefabs, type + "Model", typeof(Renderer), typeof(WeaponPreviewRotate)) });
        }

        // 3. The player.
        var players = Root("PlayerManager");
        // The player's box is 0.8 wide and deep and 1 high with its centre 0.5 up, so it spans y 0
        // to 1 and stands on its origin.
        var player = Child(Prefabs, "Player", typeof(Rigidbody), typeof(Animator), typeof(Renderer), typeof(PlayerController),
            typeof(PlayerAnimatorController), typeof(PlayerWeaponController)).Box(new Vector3(0, 0.5f, 0), new Vector3(0.8f, 1, 0.8f));
        player.layer = PlayerLayer;
        player.GetComponent<Rigidbody>().useGravity = false;
        player.GetComponent<PlayerController>().deathDecalPrefab = Mesh("PlayerDeathDecal", Color.red);
        // The hand, where the weapon is held, is a bare child 0.5 up.
        player.GetComponent<PlayerWeaponController>().hand = Child(player, "Hand").At(0, 0.5f, 0).transform;
        // PlayerManager is given the prefab's controller, not a live player.
        players.AddComponent<PlayerManager>().PlayerControllerPrefab = player.GetComponent<PlayerController>();

        // 4. Three stages: track segments with props, a finish line and an enemy spawner.
        var levels = Root("LevelManager");
        var levelManager = levels.AddComponent<LevelManager>();
        // One segment prefab, 10 long, is shared by all three stages, props included.
        var segment = Child(Prefabs, "LevelSegment", typeof(Renderer), typeof(LevelSegment));
        segment.GetComponent<LevelSegment>().segmentLength = 10;
        // A unit box with its centre 0.5 up rests on the floor; the trap stands at x -3, the crate
        // at x 3.
        Child(segment, "Trap", typeof(Renderer), typeof(TrapMechanic)).At(-3, 0, 5).Box(new Vector3(0, 0.5f, 0), Vector3.one);
        Child(segment, "Crate", typeof(Renderer), typeof(Damageable)).At(3, 0, 2).Box(new Vector3(0, 0.5f, 0), Vector3.one);
        // Lying on the floor, below the shots.
        Child(segment, "Powerup", typeof(Renderer), typeof(BoxCollider), typeof(PowerupPickup)).At(3, 0, 7)
            .Box(new Vector3(0, 0.15f, 0), new Vector3(0.6f, 0.3f, 0.6f));
        // A trigger box 8 wide centred at x 3.5, so it spans x -0.5 to 7.5, and y 0 to 2.
        var finish = Child(Prefabs, "FinishLine", typeof(Renderer), typeof(BoxCollider), typeof(LevelFinishTrigger))
            .Box(new Vector3(3.5f, 1, 0), new Vector3(8, 2, 1), true);
        // Score on kill rises with the enemy kind: 10, 15 and 20.
        var walker = Enemy("DefaultEnemy", typeof(DefaultEnemyBehaviour), 10);
        var exploder = Enemy("ExplodingEnemy", typeof(ExplodingEnemyBehaviour), 15);
        var turret = Enemy("TurretEnemy", typeof(TurretEnemyBehaviour), 20);
        var turretBehaviour = turret.GetComponent<TurretEnemyBehaviour>();
        // Turned 180 degrees about y, so the turret's front, and its muzzle at local z 0.6, face
        // world -z.
        turret.transform.localRotation = Quaternion.Euler(0, 180, 0);
        turretBehaviour.muzzle = Child(turret, "Muzzle").At(0, 0.5f, 0.6f).transform;
        // Turret bullets use the enemy shot layer, so they pass through enemies.
        turretBehaviour.bulletPrefab = Projectile("EnemyShot", typeof(EnemyBallisticProjectile), EnemyShotLayer);
        // Stage i gets game speed 3 + i, score multiplier 1 + i and difficulty 1 + 2i: Level1 has
        // 3, 1, 1 and Level3 has 5, 3, 5.
        for (var i = 0; i < 3; i++)
        {
            var stage = Child(Prefabs, "Level" + (i + 1), typeof(RepeatableLevelSpawner));
            var spawner = stage.GetComponent<RepeatableLevelSpawner>();
            spawner.levelSegmentPrefab = segment.GetComponent<LevelSegment>();
            // Every stage has four segments and the same lengthInSeconds of 20, whatever its
            // speed.
            spawner.levelSegments = 4;
            spawner.lengthInSeconds = 20;
            spawner.levelFinishTriggerPrefab = finish.GetComponent<LevelFinishTrigger>();
            (spawner.levelNumber, spawner.gameSpeed, spawner.scoreMultiplier) = (i, 3 + i, 1 + i);
            // All three stages spawn from the same three enemy prefabs, starting at z 20.
            var enemies = Child(stage, "EnemySpawner", typeof(ContinuousEnemySpawner)).GetComponent<ContinuousEnemySpawner>();
            enemies.defaultEnemyPrefab = walker.GetComponent<DefaultEnemyBehaviour>();
            enemies.explodingEnemyPrefab = exploder.GetComponent<ExplodingEnemyBehaviour>();
            enemies.turretEnemyPrefab = turretBehaviour;
            enemies.startPosition = new Vector3(0, 0, 20);
            enemies.difficulty = 1 + 2 * i;
            // GameLevel is cast from the loop index, so the enum's values 0, 1 and 2 must line up
            // with Level1 to Level3.
            levelManager.gameLevelSpawnerPrefabs.Add(new LevelManager.GameLevelSpawnerPrefabs
                { level = (GameManager.GameLevel)i, levelSpawnerPrefab = spawner });
        }

        // 5. The map: the avatar at x 0, the stages at x 5, 10, 15, each with its trigger further in z.
        var map = Child(Prefabs, "Map", typeof(LevelSelectController));
        // The map avatar has the player's box size and is kinematic, so physics forces do not move
        // it.
        var avatar = Child(map, "LevelSelectPlayer", typeof(Animator), typeof(Rigidbody), typeof(Renderer))
            .Box(new Vector3(0, 0.5f, 0), new Vector3(0.8f, 1, 0.8f));
        avatar.GetComponent<Rigidbody>().isKinematic = true;
        map.GetComponent<LevelSelectController>().LevelSelectPlayer = avatar.transform;
        for (var i = 1; i <= 3; i++)
        {
            var marker = Child(map, "LevelSelect_" + i, typeof(SpriteRenderer)).At(5 * i, 0, 0);
            // The first stage's marker stays plain; the others are greyed, with a lock image and a
            // multiplier text, "X2" and "X3", matching score multipliers 2 and 3.
            if (i > 1)
            {
                marker.GetComponent<SpriteRenderer>().color = Color.gray;
                Child(marker, "LockImage", typeof(SpriteRenderer));
                var multiplier = Child(marker, "LevelMultiplierText", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
                (multiplier.text, multiplier.color) = ("X" + i, Color.gray);
            }
            // Each trigger lies 3 further in z than its marker and selects level i - 1:
            // LevelSelectTrigger_2 selects GameLevel 1.
            Child(map, "LevelSelectTrigger_" + i, typeof(LevelSelectTrigger)).At(5 * i, 0, 3)
                .Box(new Vector3(0, 0.5f, 0), Vector3.one, true).GetComponent<LevelSelectTrigger>().Level = (GameManager.GameLevel)(i - 1);
        }
        var levelSelect = Root("LevelSelectManager");
        levelSelect.AddComponent<LevelSelectManager>().LevelSelectPrefab = map.GetComponent<LevelSelectController>();

        // 6. The camera, behind and above what it follows.
        var camera = Root("Main Camera");
        // _offset is private, so Set writes it: 5 up and 6 back from the target.
        Set(camera.AddComponent<MainCameraController>(), "_offset", new Vector3(0, 5, -6));
        var cameras = Root("CameraManager");
        Set(cameras.AddComponent<CameraManager>(), "_mainCameraController", camera.GetComponent<MainCameraController>());

        // Roots are activated in this order, so every Awake and OnEnable under GameManager runs
        // before those under the canvas, which comes last.
        foreach (var root in new[] { game, audio, particles, animator, pop, inventory, players, levels, levelSelect, camera, cameras, canvas })
            root.SetActive(true);
    }

    /// <summary>An enemy: body, look, animation, blood and its behaviour, with decals.</summary>
    static GameObject Enemy(string name, Type behaviour, int score)
    {
        // The enemy body has the player's box size; drag 5 damps its movement and gravity is off.
        var go = Child(Prefabs, name, typeof(Rigidbody), typeof(Animator), typeof(EnemyController))
            .Box(new Vector3(0, 0.5f, 0), new Vector3(0.8f, 1, 0.8f));
        go.layer = EnemyLayer;
        var body = go.GetComponent<Rigidbody>();
        (body.useGravity, body.drag) = (false, 5);
        go.GetComponent<EnemyController>().scoreOnKill = score;
        go.AddComponent<EnemyAnimatorController>();
        // The look is a child named "Mesh", whose renderer is handed to EnemyMeshController.
        go.AddComponent<EnemyMeshController>().Renderer = Child(go, "Mesh", typeof(Renderer)).GetComponent<Renderer>();
        go.AddComponent<EnemyDamageParticleController>();
        // The behaviour is added after the shared enemy components.
        var script = go.AddComponent(behaviour);
        // GetField without flags finds only public fields, so a behaviour gets only the decal
        // fields it declares publicly, each with its own red prefab: DefaultEnemy's death decal is
        // named "DefaultEnemy_deathDecal".
        foreach (var decal in new[] { "deathDecalPrefab", "damageDecalPrefab", "explosionDecalPrefab" })
            if (script.GetType().GetField(decal) != null)
                Set(script, decal, Mesh(name + "_" + decal.Replace("Prefab", ""), Color.red));
        return go;
    }

    /// <summary>
    /// The RectTransform goes first in the list, so Child hands it to the constructor.
    /// </summary>
    static GameObject UI(GameObject parent, string name, params Type[] components) =>
        Child(parent, name, components.Prepend(typeof(RectTransform)).ToArray());

    static GameObject Text(GameObject parent, string name, string text)
    {
        var go = UI(parent, name, typeof(TextMeshProUGUI));
        go.GetComponent<TextMeshProUGUI>().text = text;
        return go;
    }

    /// <summary>
    /// sizeDelta.x is the width Screen prints for images.
    /// </summary>
    static GameObject Sized(this GameObject go, float width, float height)
    {
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    /// <summary>A button wired as the scene wires it: its image is its target graphic.</summary>
    static GameObject Button(GameObject parent, string name, string label, UnityEngine.Events.UnityAction onClick)
    {
        var go = UI(parent, name, typeof(Image), typeof(Button));
        var button = go.GetComponent<Button>();
        button.targetGraphic = go.GetComponent<Image>();
        // A null handler leaves the button without listeners, as for the move and shoot buttons.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        // A label makes a child named "Text"; a null label leaves the button without one.
        if (label != null)
            Text(go, "Text", label);
        return go;
    }

    /// <summary>The canvas with every child and component that its scripts look up.</summary>
    static GameObject BuildCanvas()
    {
        // Made inactive like a root, so its scripts wake only when Build activates it last.
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.SetActive(false);
        var controller = canvas.AddComponent<CanvasController>();
        canvas.AddComponent<CanvasManager>().Canvas = controller;

        Button(canvas, "MoveLeftButton", "<", null);
        Button(canvas, "MoveRightButton", ">", null);
        Button(canvas, "ShootButton", "Fire", null);
        // The Start and Level Select buttons both call ClickLevelSelect.
        Button(canvas, "StartGameButton", "Start", controller.ClickLevelSelect);
        Text(canvas, "GameOverText", "Game Over");
        Text(canvas, "LevelCompleteText", "Level Complete");
        Text(UI(canvas, "CurrencyView", typeof(Image)), "CurrencyText", "$0");
        Text(UI(canvas, "ComboViewPanel", typeof(Image), typeof(ComboViewController)), "ComboText", "X1");
        Button(canvas, "RetryLevelButton", "Retry", controller.ClickRetryLevel);
        Button(canvas, "LevelSelectButton", "Level Select", controller.ClickLevelSelect);
        Button(canvas, "StoreMenuButton", "Store", controller.OpenStoreMenu);
        Button(canvas, "SettingsMenuButton", "Settings", controller.OpenSettingsMenu);
        Text(UI(canvas, "LevelSelectPanel", typeof(Image)), "Text", "Walk to a stage and fire to enter it");
        // ProgressView is 300 by 20 with a 20 by 20 ProgressBar image inside.
        UI(UI(canvas, "ProgressView", typeof(Image), typeof(ProgressViewController)).Sized(300, 20), "ProgressBar", typeof(Image))
            .Sized(20, 20);

        // The store: weapon buttons, preview and status panel.
        var store = UI(canvas, "StoreMenuPanel", typeof(Image), typeof(WeaponPreviewController), typeof(WeaponStatusController),
            typeof(StoreMenuController));
        var storeMenu = store.GetComponent<StoreMenuController>();
        var status = store.GetComponent<WeaponStatusController>();
        (status.normalButtonImage, status.pressedButtonImage) = (Named<Sprite>("ButtonNormal"), Named<Sprite>("ButtonPressed"));
        UI(store, "WeaponContent");
        UI(store, "WeaponPreviewContainer");
        Text(store, "WeaponName", "");
        Button(store, "WeaponSelectButton", "Equip", storeMenu.ClickSelectedWeapon);
        Text(UI(store, "WeaponLockedPanel", typeof(Image)), "CostText", "");
        // Each stat gets an entry, a 205 by 10 background image, and inside it a fill image named
        // e.g. "DamageImage" that starts 0 wide.
        foreach (var entry in new[] { "Damage", "Speed", "Range" })
            UI(UI(UI(store, entry + "StatusEntry"), "Image", typeof(Image)).Sized(205, 10), entry + "Image", typeof(Image)).Sized(0, 10);
        Button(store, "WeaponUpgradeButton", "Upgrade", storeMenu.ClickUpgradeWeapon);
        Text(store, "WeaponUpgradeCost", "");
        Text(store, "WeaponLevel", "");
        Button(store, "CloseStoreMenuButton", "Close", controller.CloseStoreMenu);

        // The weapon button is a prefab under Prefabs, so it stays inactive; its Button calls its
        // own WeaponButton.Click.
        var weaponButton = UI(Prefabs, "WeaponButton", typeof(Image), typeof(Button), typeof(WeaponButton));
        var weaponButtonScript = weaponButton.GetComponent<WeaponButton>();
        (weaponButtonScript.normalSprite, weaponButtonScript.selectedSprite) = (Named<Sprite>("WeaponNormal"), Named<Sprite>("WeaponSelected"));
        weaponButton.GetComponent<Button>().targetGraphic = weaponButton.GetComponent<Image>();
        weaponButton.GetComponent<Button>().onClick.AddListener(weaponButtonScript.Click);
        UI(weaponButton, "Image", typeof(Image));
        Text(UI(weaponButton, "WeaponLockedPanel", typeof(Image)), "CostText", "");
        storeMenu.weaponButtonPrefab = weaponButtonScript;

        // Settings, with the about window and the exit button.
        var settings = UI(canvas, "SettingsMenuPanel", typeof(Image), typeof(SettingsController));
        var settingsController = settings.GetComponent<SettingsController>();
        var content = UI(settings, "SettingsContentPanel");
        // Each setting's control is wired to its SettingsController handler through
        // onValueChanged; Program's set command finds them by the names MusicSlider, SoundSlider
        // and BloodToggle.
        UI(UI(content, "MusicSliderSetting"), "MusicSlider", typeof(Slider)).GetComponent<Slider>().onValueChanged
            .AddListener(settingsController.MusicSliderChanged);
        UI(UI(content, "SoundSliderSetting"), "SoundSlider", typeof(Slider)).GetComponent<Slider>().onValueChanged
            .AddListener(settingsController.SoundSliderChanged);
        UI(UI(content, "BloodToggleSetting"), "BloodToggle", typeof(Toggle)).GetComponent<Toggle>().onValueChanged
            .AddListener(settingsController.BloodToggleChanged);
        // These three buttons call the canvas controller, not SettingsController.
        Button(settings, "AboutButton", "About", controller.OpenAboutWindow);
        Button(settings, "ExitGameButton", "Exit", controller.ClickExitGame);
        Button(settings, "CloseSettingsButton", "Close", controller.CloseSettingsMenu);

        // The about panel is a direct child of the canvas, beside the settings panel, not inside
        // it.
        var about = UI(canvas, "AboutMenuPanel", typeof(Image));
        Text(about, "AboutText", "A runner-shooter: run, change lane, shoot enemies for money.");
        Button(about, "CloseAboutButton", "Close", controller.CloseAboutWindow);
        return canvas;
    }
}

/*
 * Builds the whole game scene in code: an inactive root holding the world, the game's controllers,
 * their data assets, template objects under an inactive Prefabs holder, and a UI canvas. Small
 * helpers create GameObjects with RectTransforms, meshes, colliders and buttons, and register
 * generated materials, textures, sprites and clips in Assets by name. Make creates everything in
 * dependency order: world, controllers, templates, sections, level and meta definitions, then the
 * AR prefab. It then fills the controllers with references and ends by calling MakeUI. MakeUI
 * reads the prefabs field that Make sets, so Make must run first. Section templates flow into
 * pools inside CoreDef for the core controller, and skins, ambiances, map zones and challenges
 * flow into MetaDef for the app controller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vuforia;
using DescriptionByType = UILockedSkin.DescriptionByAchievementType;

/// <summary>
/// What the scene holds: the world, the game's controllers, the data assets, the prefabs and the UI.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Named colours used by skins, ambiances, slot states and the end-game mask; looking up a key
    /// that isn't here throws KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<string, Color> Palette = new Dictionary<string, Color>
    {
        ["white"] = C(1, 1, 1), ["black"] = C(0, 0, 0), ["grey"] = C(.5f, .5f, .5f), ["green"] = C(.2f, .8f, .2f),
        ["yellow"] = C(1, .85f, .1f), ["red"] = C(.9f, .1f, .1f), ["blue"] = C(.2f, .4f, .9f), ["orange"] = C(1, .5f, 0)
    };

    /// <summary>
    /// Flat list read in pairs, key then text: 22 entries give 11 localized texts. Keys are built
    /// or used elsewhere in this class, e.g. "challenges_" plus "Training" lowercased gives
    /// "challenges_training", and the HUD's nice messages use "nice_0" to "nice_3".
    /// </summary>
    static readonly string[] Texts =
    {
        "level_title", "Level", "nice_0", "Nice", "nice_1", "Good!", "nice_2", "Great!", "nice_3", "Perfect!",
        "skins_count", "{0}/{1}", "unlock_level", "Clear {0} levels", "unlock_days", "Play {0} days in a row",
        "unlock_challenges", "Complete {0} challenges", "challenges_training", "Training", "challenges_expert", "Expert"
    };

    /// <summary>
    /// Unity's three-argument Color constructor sets alpha to 1, so every palette colour is opaque.
    /// </summary>
    static Color C(float r, float g, float b) => new Color(r, g, b);

    // ----- Blank placeholder art: only a name ----- //

    Material Mat(string name) => Art(new Material(Shader.Find("Standard")), name + " Material");
    /// <summary>
    /// A 4×4 texture, registered under the given name plus " Texture", e.g. Tex("Checker") is
    /// stored as "Checker Texture".
    /// </summary>
    Texture2D Tex(string name) => Art(new Texture2D(4, 4), name + " Texture");
    /// <summary>
    /// The sprite covers the whole 4×4 texture with a centred pivot; unlike the other helpers it is
    /// registered under the bare name, and its texture is not registered.
    /// </summary>
    Sprite Spr(string name) => Art(Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(.5f, .5f)), name);
    /// <summary>
    /// One sample, one channel, 44100 Hz, not streamed; the clip is created with the bare name and
    /// then renamed to name plus " Sound" by Art.
    /// </summary>
    AudioClip Clip(string name) => Art(AudioClip.Create(name, 1, 1, 44100, false), name + " Sound");

    /// <summary>
    /// Shared tail of the asset helpers: renames the asset and records it in Assets, then returns
    /// it so the call can be nested inside a field list.
    /// </summary>
    T Art<T>(T asset, string name) where T : Object
    {
        asset.name = name;
        // Indexer assignment replaces any earlier asset with the same key rather than throwing, so
        // a repeated name keeps only the last asset.
        Assets[name] = asset;
        return asset;
    }

    /// <summary>
    /// Creates every UI element and also non-visual containers such as Prefabs children; x and y
    /// are anchored offsets from the parent.
    /// </summary>
    static GameObject UI(string name, Transform parent, bool active = true, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        var rt = go.AddComponent<RectTransform>();
        // Passing false keeps the new RectTransform's local values instead of adjusting them to
        // hold a world position under the new parent.
        rt.SetParent(parent, false);
        rt.anchoredPosition = new Vector2(x, y);
        // An element created inactive stays hidden until something activates it; menus and popups
        // such as Challenges, Skins and ConfirmPopup are built this way.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The text component sits on its own new child named by the caller, and the initial string is
    /// handed over under the key "text".
    /// </summary>
    static TextWrapper Text(string name, Transform parent, string text = "", bool active = true) => Add<TextWrapper>(UI(name, parent, active), "text", text);

    /// <summary>
    /// When an existing object is passed in on, the name and parent are ignored and the counter and
    /// its TextWrapper label are added to that object; the score popup and the saga map's level
    /// button use this.
    /// </summary>
    static UIIncrementableCounter Counter(string name, Transform parent, GameObject on = null)
    {
        var go = on ?? UI(name, parent);
        return Add<UIIncrementableCounter>(go, "label", Add<TextWrapper>(go));
    }

    /// <summary>
    /// Listeners are added in the order given; a button made with none does nothing until listeners
    /// are attached later, as with the skin tabs and the confirm popup's buttons.
    /// </summary>
    static Button Btn(string name, Transform parent, params UnityAction[] onClick)
    {
        var button = Add<Button>(UI(name, parent));
        foreach (var action in onClick)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    /// <summary>
    /// Every mesh gets a MeshRenderer; a sphere collider is added only for a positive radius, so
    /// the default 0 gives a collider-less object.
    /// </summary>
    static GameObject Mesh(string name, Transform parent, float x = 0, float y = 0, float z = 0, float radius = 0)
    {
        var go = Obj(name, parent, x, y, z);
        Add<MeshRenderer>(go);
        // Radius 0 or less skips the collider; targets use .4, balls their own radius, pickups .5
        // and falling boss pieces .3.
        if (radius > 0)
        {
            Add<SphereCollider>(go, "radius", radius);
        }
        return go;
    }

    // ----- Prefabs ----- //

    FX Fx(string name)
    {
        // FX templates live under the inactive Prefabs holder; each one gets an AudioSource whose
        // clip is named after the effect, e.g. "ExplosionFx Sound".
        var go = Obj(name, prefabs);
        return Add<FX>(go, "soundFx", Add<AudioSource>(go, "clip", Clip(name)));
    }

    /// <summary>
    /// All explosions share force 6, dy 1, distance falloff and a chain delay of .1 per unit; only
    /// the name, radius and effect differ.
    /// </summary>
    ExplosionDef Boom(string name, float radius, FX fx) =>
        Asset<ExplosionDef>(name, "fx", fx, "radius", radius, "force", 6, "dy", 1, "reduceWithDist", true, "chainDelayPerUnit", .1f);

    ThrowedObject Ball(string name, float radius, ExplosionDef boom)
    {
        // The sphere collider takes the ball's radius, .2 for Ball and .35 for BigBall.
        var go = Mesh(name, prefabs, 0, 0, 0, radius);
        // A child object named "Fire" is created under each ball and passed as its fire visual.
        return Add<ThrowedObject>(go, "body", Add<Rigidbody>(go), "ballMat", Add<AmbianceBallMat>(go), "fireVisual", Obj("Fire", go.transform), "explosionDef", boom);
    }

    BombBallPickup Pickup(string name, float y, float z, FX fx, ExplosionDef boom)
    {
        // Pickups are templates at height y and depth z with a .5 collider.
        var go = Mesh(name, prefabs, 0, y, z, .5f);
        // The pickup moves 1.5 units along x over a period of 6.
        Add<MovingPickup>(go, "amplitude", new Vector3(1.5f, 0, 0), "period", 6);
        // The particle system sits on a separate "Sparks" child so it moves with the pickup.
        return Add<BombBallPickup>(go, "pickupFx", fx, "anim", Add<Animator>(go), "systems", new[] { Add<ParticleSystem>(Obj("Sparks", go.transform)) }, "pickupExplosion", boom);
    }

    Section Sec(string name, int balls, params object[] fields)
    {
        // Each section is a template under Prefabs with its own "Table" platform mesh at local
        // depth 10.
        var go = Obj(name, prefabs);
        Add<Platform>(Mesh("Table", go.transform, 0, 0, 10));
        var section = Add<Section>(go, "ballCount", balls);
        // Extra name/value pairs such as "durationMax", "autoFire" or "winOnTimeout" are applied
        // after the ball count.
        Set(section, fields);
        return section;
    }

    static T Target<T>(Transform parent, string name, float x, float y, float z, int hits, params object[] fields) where T : HitTarget
    {
        // Every target gets a .4 collider and the hit count given, cast from the triple in Cans.
        var target = Add<T>(Mesh(name, parent, x, y, z, .4f), "hitCount", hits);
        Set(target, fields);
        return target;
    }

    /// <summary>Cans at depth z, from (x, y, hits) triples.</summary>
    static Section Cans(Section section, float z, params float[] xyh) => Cans(section.transform, z, xyh).GetComponent<Section>();

    /// <summary>
    /// Reads xyh three values at a time as x, height and hits; a length that isn't a multiple of
    /// three throws IndexOutOfRangeException on the last partial triple. Example: (-1.5, .5, 1, 0,
    /// .5, 1) makes Can1 at (-1.5, .5, z) and Can2 at (0, .5, z), each taking one hit.
    /// </summary>
    static Transform Cans(Transform parent, float z, params float[] xyh)
    {
        for (int i = 0; i < xyh.Length; i += 3)
        {
            // The float hit count is truncated by the cast, so 2 gives 2 and 1.9 would give 1.
            Target<HitTarget>(parent, "Can" + (i / 3 + 1), xyh[i], xyh[i + 1], z, (int)xyh[i + 2]);
        }
        // Returns the parent so the Section overload can read the Section component back from it.
        return parent;
    }

    /// <summary>A boss of named parts (name, height, hits), a wall in front and pieces that fall when it breaks.</summary>
    Section BossSection(string name, int balls, ExplosionDef boom, params (string, float, int)[] parts)
    {
        // No extra fields are passed, so boss sections keep only their ball count.
        var section = Sec(name, balls);
        // The boss stands one unit behind the table, at local depth 11 in the section.
        var boss = Add<Boss>(Obj("Boss", section.transform, 0, 0, 11), "deathExplosion", boom);
        foreach (var (part, y, hits) in parts)
        {
            // Every part is centred on the boss at its own height; e.g. Boss Tower puts Head at
            // 2.5 and Body at 1, each taking 3 hits.
            Target<HitTarget>(boss.transform, part, 0, y, 0, hits);
        }
        // The wall is one unit in front of the boss, so it sits at the table's depth of 10 in the
        // section.
        var wall = Obj("Wall", boss.transform, 0, 0, -1);
        Add<Wall>(wall, "main", Mesh("WallMain", wall.transform));
        // Three pieces at x -1, 0 and 1 and height 1, each with a Rigidbody, start hidden and drop
        // their colliders.
        for (int i = 0; i < 3; i++)
        {
            var piece = Mesh("Piece" + (i + 1), boss.transform, i - 1, 1, 0, .3f);
            Add<Rigidbody>(piece);
            Add<BrokenElem>(piece, "startVisible", false, "removeCollider", true);
        }
        return section;
    }

    /// <summary>
    /// Wraps each section in its own pool entry, keeping the order given.
    /// </summary>
    static SectionPoolElem[] Pool(params Section[] sections) => sections.Select(s => Data<SectionPoolElem>("element", s)).ToArray();

    // ----- Data ----- //

    AmbianceDef Ambiance(string name, Color c, CanonSkinDef canon, Transform prop, bool withBoss = true)
    {
        // The targets gradient runs from the ambiance colour at 0 to white at 1, fully opaque at
        // both ends.
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(c, 0), new GradientColorKey(Palette["white"], 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        var def = Asset<AmbianceDef>(name, "defaultCanonSkin", canon, "targetsColorGradient", gradient, "glassTargetsColor", c, "groundColor", c, "wallColor", c,
            "horizonColor", c, "dirLightColor", c, "ambiantColor", c, "skyColor1", c, "skyColor2", c, "skyColor3", c,
            "specialColors", new[] { Data<SpecialColorDef>("id", "glow", "color", c) }, "prefabs", new[] { prop });
        // With withBoss true a second, darker ambiance is built at 40% of each channel and becomes
        // the boss variant; that inner call passes false, so the recursion stops after one level
        // and the variant points to itself. Example: Meadow's green (.2, .8, .2) gives "Meadow
        // Boss" at (.08, .32, .08).
        Set(def, "bossVariant", withBoss ? Ambiance(name + " Boss", C(c.r * .4f, c.g * .4f, c.b * .4f), canon, prop, false) : def);
        return def;
    }

    /// <summary>
    /// The shared fields come first and the caller's fields are appended after them, so a caller's
    /// "featureOnly" pair follows the default empty one in the list.
    /// </summary>
    T Skin<T>(string name, string achievement, int cost, params object[] fields) where T : SkinBase =>
        Asset<T>(name, new object[] { "unlockAchievementId", achievement, "purchaseCost", cost, "thumbnail", Spr(name), "featureOnly", "" }.Concat(fields).ToArray());

    /// <summary>
    /// Canon and ball colours are the same; the thumbnail is registered as the bare name and the
    /// textures as "name Texture" and "name Balls Texture".
    /// </summary>
    CanonSkinDef CanonSkin(string name, string achievement, int cost, Canon prefab, Color c, string feature = "") =>
        Skin<CanonSkinDef>(name, achievement, cost, "featureOnly", feature, "prefab", prefab, "canonColor", c, "canonTexture", Tex(name), "ballsColor", c, "ballsTexture", Tex(name + " Balls"));

    UISagaMapZone Zone(string name, int levels)
    {
        var go = UI(name, prefabs);
        // The zone is 1080 wide and 300 tall per level.
        Set(go.transform, "sizeDelta", new Vector2(1080, 300 * levels));
        // Spots start inactive, alternate left and right at x -200 and 200, and are spaced 300
        // apart around the centre: for 3 levels y is -300, 0 and 300, for 4 levels -450, -150, 150
        // and 450. Zero levels gives no spots.
        var spots = Enumerable.Range(0, levels).Select(i => UI("Spot" + (i + 1), go.transform, false, i % 2 == 0 ? -200 : 200, 300 * i - 150 * (levels - 1))).ToArray();
        return Add<UISagaMapZone>(go, "buttonsPositions", spots);
    }

    // ----- The scene ----- //

    void Make()
    {
        // Root starts inactive so nothing added below runs Awake or OnEnable until the root is
        // activated, by which time every field has been filled.
        Root = new GameObject("Scene");
        Root.SetActive(false);
        var root = Root.transform;
        prefabs = Obj("Prefabs", root).transform;
        // Templates under this holder stay inactive in the hierarchy even after Root is turned on.
        prefabs.gameObject.SetActive(false);

        // World
        var camGo = Obj("Main Camera", root, 0, 2, -3);
        // The MainCamera tag is what lets Camera.main find this camera.
        camGo.tag = "MainCamera";
        var cam = Add<Camera>(camGo);
        var light = Add<Light>(Obj("Directional Light", root, 0, 10, 0));
        Add<AmbianceGround>(Mesh("Ground", root));
        Add<AmbianceHorizon>(Mesh("Horizon", root, 0, 0, 40));
        Mesh("Emulator Ground Plane", root);

        // Controllers (filled below, once everything they name exists)
        var app = App = Add<AppController>(Obj("App", root));
        var core = Core = Add<CoreController>(Obj("Core", root));
        var saved = Add<SavedDataController>(Obj("SavedData", root));
        // A single leaderboard entry for the default app id, named "best_score".
        var social = Add<SocialController>(Obj("Social", root), "conf", Asset<SocialPlatformConf>("SocialConf",
            "leaderboards", new[] { Data<LeaderboardConf>("appId", LeaderboardAppId.DEFAULT, "plateformId", "best_score") }));
        // These three achievement ids unlock skins below: "level_3" Gold, "challenge_1" Laser and
        // "days_2" Night.
        var achievements = Add<CTAchievementsController>(Obj("Achievements", root), "app", app, "achievements", new[]
        {
            Data<CTAchievementDef>("id", "level_3", "conditionType", CTAchievementType.LEVEL, "targetCount", 3),
            Data<CTAchievementDef>("id", "days_2", "conditionType", CTAchievementType.CONSECUTIVE_DAYS, "targetCount", 2),
            Data<CTAchievementDef>("id", "challenge_1", "conditionType", CTAchievementType.CHALLENGES, "targetCount", 1)
        });
        // Every feature id, on or off for the plain game; the cohort named after a feature flips it, cohort "all" turns all on,
        // cohort "Bonus_Tinf_Binf" turns both infinite bonuses on and leaves the rest as they are.
        var on = new[] { FeaturesController.FEAT_FIRE_MODE_BUTTON, FeaturesController.START_MINI_TUTO, FeaturesController.FEAT_CHALLENGES, FeaturesController.FEAT_BONUS,
            FeaturesController.FEAT_CURRENCIES, FeaturesController.FEAT_CURRENCIES_DOUBLE, FeaturesController.FEAT_SKINS_PURCHASE, FeaturesController.FEAT_REPLAY_SAME_LEVELS };
        // Collects the value of every public static field, constants included, as a feature id;
        // each such field must hold a string, or the cast throws InvalidCastException.
        var ids = typeof(FeaturesController).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null));
        // Example: FEAT_BONUS is in on, so it defaults on, its own cohort sets it off, "all" sets
        // it on and "Bonus_Tinf_Binf" keeps it on.
        Add<FeaturesController>(Obj("Features", root), "def", Asset<FeaturesDef>("FeaturesDef", "features", ids.Select(id => Data<Feature>("id", id, "defaultOn", on.Contains(id),
            "modifierCohort", new[] { Data<CohortDef>("cohort", id, "onModifier", !on.Contains(id)), Data<CohortDef>("cohort", "all", "onModifier", true),
            Data<CohortDef>("cohort", "Bonus_Tinf_Binf", "onModifier", on.Contains(id) || id == FeaturesController.FEAT_BONUS_TINF || id == FeaturesController.FEAT_BONUS_BINF) })).ToArray()));
        var ambiance = Add<AmbianceController>(Obj("Ambiance", root));
        var settings = Obj("Settings", root);
        // The Settings object carries both the app settings and the audio manager they are given.
        Add<AppSettings>(settings, "savedDataController", saved, "audioManager", Add<AudioManager>(settings));
        Add<CreativeAppController>(Obj("Creative", root), "app", app);
        Add<LocalizationManager>(Obj("Localization", root), "texts",
            Enumerable.Range(0, Texts.Length / 2).Select(i => Data<LocalizedText>("key", Texts[2 * i], "text", Texts[2 * i + 1])).ToArray());

        // Prefabs
        var explosionFx = Fx("ExplosionFx");
        // All four explosions share the one ExplosionFx effect and differ in radius: 2, 2.5, 4
        // and, for pickups, 1.5.
        var ballBoom = Boom("BallExplosion", 2, explosionFx);
        var bombBoom = Boom("BombExplosion", 2.5f, explosionFx);
        var bossBoom = Boom("BossExplosion", 4, explosionFx);
        var ball = Ball("Ball", .2f, ballBoom);
        // Both ball templates use the ball explosion; only the normal Ball becomes the core's
        // thrown object, while both are offered to the creative app.
        var bigBall = Ball("BigBall", .35f, ballBoom);
        var canonGo = Obj("Canon", prefabs);
        var barrel = Mesh("Barrel", canonGo.transform);
        Add<AmbianceCanon>(barrel);
        // The barrel is the canon's rotation root and carries the ambiance canon component.
        var canon = Add<Canon>(canonGo, "animator", Add<Animator>(canonGo), "rotationRoot", barrel);
        var coin = Mesh("Coin", prefabs);
        Add<Currency>(coin, "body", Add<Rigidbody>(coin));
        var pickupFx = Fx("PickupFx");
        var pickupBoom = Boom("PickupExplosion", 1.5f, explosionFx);
        var prop = Mesh("Tree", prefabs, 6, 0, 20);
        // The "glow" id matches the special colour in every ambiance and the "glow" special
        // material given to the ambiance controller.
        Add<AmbianceSpecialColor>(prop, "id", "glow");

        // Sections
        var threeCans = Cans(Sec("Three Cans", 5), 10, -1.5f, .5f, 1, 0, .5f, 1, 1.5f, .5f, 1);
        // Pyramid rows: three cans at .5, two at 1.5 and one at 2.5.
        var pyramid = Cans(Sec("Pyramid", 6), 10, -1, .5f, 1, 0, .5f, 1, 1, .5f, 1, -.5f, 1.5f, 1, .5f, 1.5f, 1, 0, 2.5f, 1);
        // Closer, at depth 9, with three cans taking 2 hits each and 7 balls.
        var tough = Cans(Sec("Tough Cans", 7), 9, -1, .5f, 2, 1, .5f, 2, 0, 1.5f, 2);
        var bombStack = Cans(Sec("Bomb Stack", 4), 10, -1, .5f, 1, 1, .5f, 1, -1, 2.5f, 1, 1, 2.5f, 1);
        // The bomb sits between the two can rows at height 1.5 and uses a 2.5 radius, matching
        // BombExplosion.
        Target<Bomb>(bombStack.transform, "Bomb", 0, 1.5f, 10, 1, "explosionDef", bombBoom, "explosionFx", explosionFx, "explosionRadius", 2.5f, "explosionForce", 6);
        // The only basic section with a time limit, 8, and its cans are one unit further back, at
        // depth 11.
        var timed = Cans(Sec("Timed", 8, "durationMax", 8), 11, -2, 1, 1, -.7f, 2, 1, .7f, 2, 1, 2, 1, 1);
        // Five cans in a row at height 1 with auto fire and 12 balls.
        var autoFire = Cans(Sec("Auto Fire", 12, "autoFire", true), 10, -2, 1, 1, -1, 1, 1, 0, 1, 1, 1, 1, 1, 2, 1, 1);
        var bossTower = BossSection("Boss Tower", 10, bossBoom, ("Head", 2.5f, 3), ("Body", 1, 3));
        var bigBoss = BossSection("Big Boss", 14, bossBoom, ("Head", 3.5f, 4), ("Body", 2, 4), ("Legs", .5f, 4));
        var rush = Cans(Sec("Bonus Rush", 15), 10, -2, .5f, 1, -1, .5f, 1, 0, .5f, 1, 1, .5f, 1, 2, .5f, 1, 0, 2, 1);
        // Bonus Frenzy and Bonus Party pass -1 as the ball count; Frenzy also has a 10 time limit
        // and wins when that runs out.
        var frenzy = Cans(Sec("Bonus Frenzy", -1, "durationMax", 10, "winOnTimeout", true), 10, -2, 1, 1, -1, 2, 1, 0, 1, 1, 1, 2, 1, 2, 1, 1);
        var party = Cans(Sec("Bonus Party", -1), 10, -1.5f, .5f, 1, 0, .5f, 1, 1.5f, .5f, 1, -.7f, 1.5f, 1, .7f, 1.5f, 1);
        var chest = Sec("Bonus Chest", 8);
        // The chest and its three cans share one TargetsGroup instead of sitting directly under
        // the section.
        var group = Add<TargetsGroup>(Obj("Group", chest.transform));
        var chestGo = Mesh("Chest", group.transform, 0, .5f, 11);
        Add<CurrencyChest>(chestGo, "animator", Add<Animator>(chestGo));
        // The Transform overload's return value is unused here; the cans are added only for their
        // side effect.
        Cans(group.transform, 10, -1.5f, .5f, 1, 1.5f, .5f, 1, 0, 2, 1);

        // A level is a section count plus any sections it must include.
        LevelDef Level(int sections, params Section[] forced) => Data<LevelDef>("sectionCount", sections, "forcedSections", forced);
        // Six levels, of which only the first forces a section; the same array serves as both
        // default and bonus-chest levels.
        var levels = new[] { Level(3, threeCans), Level(3), Level(4), Level(4), Level(5), Level(5) };
        // Big bosses come every 5 levels and bonus stages every 3; the fire mode unlocks at 200
        // score by default and 400 in its harder form.
        var coreDef = Asset<CoreDef>("CoreDef", "defaultLevels", levels, "bonusChestLevels", levels, "bigBossEveryXLevel", 5, "bonusEveryXLevel", 3,
            "basicSections", Pool(threeCans, pyramid, tough, bombStack, timed, autoFire), "bossSections", Pool(bossTower), "bigBossSections", Pool(bigBoss),
            "bonus_Tinf_Sections", Pool(rush), "bonus_BInf_Sections", Pool(frenzy), "bonus_Tinf_BInf_Sections", Pool(party), "bonus_Chest_Sections", Pool(chest),
            "delayPreSection", 1, "delayPostSection", 1, "delayPostBoss", 2, "delayPostLevel", 1.5f, "lastBallDelay", 3,
            "throwedObjPrefab", ball, "throwSpeed", 40, "ballDeltaRot", Vector3.zero, "extraBallDeltaRot", new Vector3(0, 3, 0), "continueBallCount", 3,
            "bombBallPickup", Pickup("BombPickup", 3.5f, 9, pickupFx, pickupBoom), "machineGunPickup", Pickup("MachineGunPickup", 4.5f, 10, pickupFx, pickupBoom),
            "bombBallSpawnChanceDefault", .25f, "machineGunBallCount", 10, "machingGunBallDelay", .15f,
            "machingGunRandMin", new Vector2(-1, -.5f), "machingGunRandMax", new Vector2(1, .5f),
            "fireModeDefault", Data<FireModeDef>("fireModeUnlockScore", 200, "fireModeExtraBallScore", 10, "fireModeTargetScore", 20),
            "fireModeHarder", Data<FireModeDef>("fireModeUnlockScore", 400, "fireModeExtraBallScore", 5, "fireModeTargetScore", 10),
            "targetScore", 10, "pickupScoreBase", 20, "pickupScoreLevelMul", 5, "extraBallScoreLevelMul", 10, "currencyPrefab", coin, "winLevelCurrenciesCount", 10);

        // Skins, ambiances, saga zones, challenges, creative
        var classic = CanonSkin("Classic", "", 0, canon, Palette["grey"]);
        var royal = CanonSkin("Royal", "", 500, canon, Palette["blue"]);
        // Gold and Laser unlock through achievements, Royal costs 500, and Neon costs 200 and is
        // tied to FEAT_SKINS_PURCHASE.
        var canons = new[] { classic, CanonSkin("Gold", "level_3", 0, canon, Palette["yellow"]), CanonSkin("Laser", "challenge_1", 0, canon, Palette["red"]), royal,
            CanonSkin("Neon", "", 200, canon, Palette["green"], FeaturesController.FEAT_SKINS_PURCHASE) };
        // Every Ambiance call also builds a darker boss variant, so Countryside holds two
        // ambiances and four AmbianceDef assets.
        var countryside = Skin<AmbianceSkinDef>("Countryside", "", 0, "ambiancesList", new[] { Ambiance("Meadow", Palette["green"], classic, prop.transform), Ambiance("Sunset", Palette["orange"], classic, prop.transform) });
        var night = Skin<AmbianceSkinDef>("Night", "days_2", 0, "ambiancesList", new[] { Ambiance("Starry Night", Palette["blue"], classic, prop.transform) });
        var desert = Skin<AmbianceSkinDef>("Desert", "", 300, "ambiancesList", new[] { Ambiance("Dunes", Palette["yellow"], classic, prop.transform) });
        // The AR skin is left out of ambiancesSkins; it reaches the game through the AR controller
        // and the ambiance controller.
        var arSkin = Skin<AmbianceSkinDef>("AR", "", 0, "ambiancesList", new[] { Ambiance("AR Room", Palette["white"], classic, prop.transform) });
        // Each zone prefab gets as many spots as its level count, 3, 4 and 3 here, 10 levels in
        // all.
        SagaMapZoneDef ZoneDef(int count, string prefab, AmbianceSkinDef skin) => Data<SagaMapZoneDef>("levelCount", count, "prefab", Zone(prefab, count), "ambianceSkin", skin);
        ChallengeDef Challenge(string name, params Section[] sections) => Asset<ChallengeDef>(name, "displayName", name, "sections", sections);
        // The title is a localization key, e.g. "Expert" gives "challenges_expert"; minLevel is 0
        // for Training and 4 for Expert.
        ChallengesListDef Group(string name, int minLevel, params ChallengeDef[] challenges) =>
            Asset<ChallengesListDef>(name, "title", "challenges_" + name.ToLowerInvariant(), "challenges", challenges, "achievementType", CTAchievementType.CHALLENGES, "minLevel", minLevel);
        var ballSkin = Data<ForcedBallSkin>("name", "Red Balls", "ballsColor", Palette["red"], "ballsTexture", Tex("Red Balls"));
        var targetSkin = Data<ForcedTargetSkin>("name", "Checker", "colorGradient", new Gradient(), "texture", Tex("Checker"), "emissionTexture", Tex("Checker Glow"));
        // These two skins are made through Data rather than Asset, so they are added to Assets by
        // hand under their own names.
        Assets[ballSkin.name] = ballSkin;
        Assets[targetSkin.name] = targetSkin;
        var meta = Asset<MetaDef>("MetaDef", "canonSkins", canons, "canonSkinsLess", new[] { classic, royal }, "ambiancesSkins", new[] { countryside, night, desert },
            "mapZones", new[] { ZoneDef(3, "Zone Countryside", countryside), ZoneDef(4, "Zone Night", night), ZoneDef(3, "Zone Desert", desert) },
            "challengeGroups", new[] { Group("Training", 0, Challenge("Sniper", threeCans), Challenge("Demolition", bombStack, tough)),
                Group("Expert", 4, Challenge("Boss Rush", bossTower), Challenge("Marathon", pyramid, timed)) },
            "premiumIapId", "premium",
            "creativeAppDef", Asset<CreativeAppDef>("CreativeAppDef", "ballsPrefabs", new[] { ball, bigBall }, "ballSkins", new[] { ballSkin },
                "targetsSkins", new[] { targetSkin }, "sfxList", new[] { Clip("Pop") }, "creativesSection", Pool(pyramid)));

        // AR: the controller prefab with Vuforia's behaviours wired as its prefabs are
        var arPrefab = Obj("ARController", prefabs);
        var arCamGo = Obj("ARCamera", arPrefab.transform, 0, 1.5f, -2);
        var arCam = Add<Camera>(arCamGo, "fieldOfView", 50);
        Add<BackgroundPlaneBehaviour>(Obj("BackgroundPlane", arCamGo.transform));
        var finder = Add<PlaneFinderBehaviour>(Obj("PlaneFinder", arPrefab.transform));
        // PlaneIndicator is assigned directly, and the indicator's mesh is created as its child on
        // the next line.
        finder.PlaneIndicator = Obj("PlaneIndicator", finder.transform);
        Mesh("IndicatorMesh", finder.PlaneIndicator.transform);
        var anchor = Add<AnchorBehaviour>(Obj("GroundPlaneStage", arPrefab.transform));
        var content = Add<ContentPositioningBehaviour>(Obj("ContentPositioning", arPrefab.transform), "AnchorStage", anchor);
        // The camera follower is added to the same object as the controller and shares the AR
        // camera.
        var arController = Add<ARController>(arPrefab, "arCam", arCam, "contentPos", content, "planeFinder", finder,
            "camFollower", Add<ARCamFollower>(arPrefab, "arCam", arCam), "anchor", anchor, "arAmbiance", arSkin.ambiancesList[0]);
        // Events chain in this order: a hit test on a found plane positions the content at the
        // anchor, and placing content then notifies the AR controller.
        finder.OnInteractiveHitTest.AddListener(content.PositionContentAtPlaneAnchor);
        content.OnContentPlaced.AddListener(arController.OnContentPlaced);
        // The director takes the AR controller template and the main camera for following.
        var ar = Add<ARDirector>(Obj("AR", root), "controllerPrefab", arController, "core", core, "followingCamTransform", camGo, "followingCam", cam);

        // Fill the controllers
        Set(app, "coreGame", core, "savedDataController", saved, "socialController", social, "achievementsController", achievements, "metaDef", meta, "arDirector", ar);
        // Target materials come in 5 steps spread over heights 0 to 4; the "glow" special material
        // pairs with the prop's glow id.
        Set(ambiance, "dirLight", light, "ballMatRef", Mat("Ball"), "extraBallMatRef", Mat("Extra Ball"), "canonMatRef", Mat("Canon"), "targetMatRef", Mat("Target"),
            "targetsMatCount", 5, "targetsMatMinY", 0, "targetsMatMaxY", 4, "glassTargetMatRef", Mat("Glass"), "groundMatRef", Mat("Ground"), "wallMatRef", Mat("Wall"),
            "skyMatRef", Mat("Sky"), "horizonMatRef", Mat("Horizon"), "specialMatRef", Mat("Special"),
            "specialsMatRef", new[] { Data<AmbianceController.SpecialMatDef>("id", "glow", "materialRef", Mat("Glow")) },
            "app", app, "spawnCont", Obj("Props", ambiance.transform), "arSkin", arSkin);
        var ct = core.transform;
        // Instances is the core's container for spawned objects, kept as a child of the core.
        Instances = Obj("Instances", ct).transform;
        // Makes count children named name1 to namecount with x argument .2×i, e.g. Row("Ball",
        // crate, 10) gives Ball1 at .2 up to Ball10 at 2.
        GameObject[] Row(string name, GameObject parent, int count) => Enumerable.Range(1, count).Select(i => Obj(name + i, parent.transform, .2f * i)).ToArray();
        var crate = Obj("BallsCrate", ct, -1.5f, -.5f, .5f);
        var rightChest = Obj("RightChest", ct, 1.5f, -.5f, .5f);
        var extraBalls = Obj("ExtraBalls", rightChest.transform);
        // The left chest serves the right-canon layout as both its extra chest and its right
        // chest, and holds its own five Extra balls.
        var leftChest = Obj("LeftChest", ct, -1.5f, -.5f, 1.5f);
        var fireMode = Obj("FireMode", ct);
        Set(core, "coreDef", coreDef, "instanceCont", Instances, "throwOrigin", Obj("ThrowOrigin", ct), "delayPreSection", 1, "delayPostSection", 1, "delayPostSectionLast", 1.5f,
            "camAnimator", Add<Animator>(camGo), "cam", cam, "canonCont", Obj("CanonSpot", ct),
            "endSectionFx", Fx("EndSectionFx"), "endLevelFx", Fx("EndLevelFx"), "shootFx", Fx("ShootFx"), "fxShootCont", Obj("ShootFxSpot", ct, 0, 0, 1),
            "ballsInCrate", crate, "ballList", Row("Ball", crate, 10), "rightChestDefault", rightChest, "extraBallsInCrate", extraBalls,
            "extraBallList", Row("Extra", extraBalls, 5), "fireMode", Add<FireMode>(fireMode, "fireVisual", Obj("Fire", fireMode.transform)),
            "defaultCanonPos", Obj("CanonDefaultPos", ct), "rightCanonPos", Obj("CanonRightPos", ct, 1.5f, 0, 0),
            "rightCanonthrowOrigin", Obj("RightThrowOrigin", ct, 1.5f, 0, 0), "rightCanonExtraChest", leftChest, "rightChestRightCanon", leftChest,
            "extraBallListRightCanon", Row("Extra", leftChest, 5));
        var spawner = Obj("CurrencySpawner", ct, 0, 1, 2);
        // Tilting by -80 about X turns the spawner's forward axis up, to roughly (0, .98, .17), so
        // coins launch almost straight up.
        spawner.transform.localRotation = Quaternion.Euler(-80, 0, 0);
        Add<CurrencySpawner>(spawner, "minSpeed", 3, "maxSpeed", 6, "initDelay", .5f, "spawnDelay", .05f, "randomDeltaMax", new Vector3(.5f, .2f, .2f), "randomAddRotMax", new Vector3(20, 30, 0));
        Add<FallZone>(Obj("FallZone", ct, 0, -5, 10));

        // Last, because the UI is given the app and uses the prefabs holder created at the start.
        MakeUI(root, app);
    }

    void MakeUI(Transform root, AppController app)
    {
        // The canvas lives under the inactive root and is exposed through the Canvas field.
        var canvasGo = UI("Canvas", root);
        Add<Canvas>(canvasGo);
        var c = Canvas = canvasGo.transform;

        // The game's HUD
        var hud = UI("Game", c);
        var game = Add<UICoreGame>(hud);
        var h = hud.transform;
        var levelTitle = Text("LevelTitle", h);
        var level = Counter("Level", h);
        var nextLevel = Counter("NextLevel", h);
        var challengeTitle = Text("ChallengeTitle", h);
        var score = Counter("Score", h);
        var balls = Counter("Balls", h);
        var maxBalls = Counter("MaxBalls", h);
        var extraBalls = Counter("ExtraBalls", h);
        var bossHp = UI("BossHp", h);
        var mask = UI("EndGameMask", h);
        // Slot templates colour finished sections green, the current one yellow and those still to
        // come grey.
        UISectionSlot Slot(string name)
        {
            var go = UI(name, prefabs);
            return Add<UISectionSlot>(go, "image", Add<Image>(go), "doneColor", Palette["green"], "currentColor", Palette["yellow"], "toComeColor", Palette["grey"]);
        }
        // The currency version adds a counter and a Double button and collects on close; the plain
        // version just closes.
        UILevelCleared Cleared(string name, bool withCurrency)
        {
            var go = UI(name, prefabs);
            var popup = Add<UILevelCleared>(go);
            Text("Title", go.transform, "Level cleared!");
            if (withCurrency)
            {
                Set(popup, "currency", Counter("Currency", go.transform), "doubleButton", Btn("Double", go.transform, popup.DoubleCurrency));
            }
            // Closing the popup goes back to the warmup of the player's (next) level.
            Btn(withCurrency ? "Collect" : "Next", go.transform, withCurrency ? (UnityAction)popup.Collect : popup.Close, app.Quit);
            // Each close button runs the popup's own action first and then app.Quit, in that
            // order.
            return popup;
        }
        // Short-lived popups; PopupLife stands in for their animation clip.
        Transform Popup(string name, string text, bool withCounter)
        {
            var go = UI(name, prefabs);
            Add<PopupLife>(go);
            if (text != null)
            {
                Text("Message", go.transform, text);
            }
            if (withCounter)
            {
                Counter("Count", go.transform);
            }
            return go.transform;
        }
        // Fire buttons sit on the HUD itself rather than under Prefabs; the gauge and the tutorial
        // hint are children of the button.
        FireModeButton FireButton(string name)
        {
            var go = UI(name, h);
            return Add<FireModeButton>(go, "gauge", Add<UIIncrementableGauge>(UI("Gauge", go.transform)), "anim", Add<Animator>(go), "button", Add<Button>(go), "tuto", UI("FireTuto", go.transform));
        }
        // Built by hand rather than with Popup because the score popup also needs an Animator, and
        // its counter is added to the same object.
        var scorePopup = UI("ScorePopup", prefabs);
        Add<PopupLife>(scorePopup);
        Add<Animator>(scorePopup);
        Counter(null, null, scorePopup);
        // Created inactive here because the HUD needs its confirm component; its text and buttons
        // are added further down.
        var confirmGo = UI("ConfirmPopup", c, false);
        // The nice message keys and "level_title" match entries in Texts.
        Set(game, "appController", app, "maxBallCount", maxBalls, "ballCount", balls, "extraBallCount", extraBalls, "unlimitedBalls", UI("UnlimitedBalls", h),
            "score", score, "ballCountAnimator", Add<Animator>(balls.gameObject), "playerLevel", level, "playerLevelNext", nextLevel,
            "challengeTitle", challengeTitle, "challengeComplete", UI("ChallengeComplete", h),
            "bossHP", Add<UIBossHp>(bossHp, "fill", Add<Image>(UI("Fill", bossHp.transform))), "spawnContainer", UI("Popups", h), "sectionCont", UI("Sections", h),
            "sectionSlotPrefab", Slot("SectionSlot"), "bossSectionSlotPrefab", Slot("BossSlot"), "bonusSectionSlotPrefab", Slot("BonusSlot"),
            "levelClearedPrefab", Cleared("LevelCleared", false), "levelClearedCurrencyPrefab", Cleared("LevelClearedCurrency", true),
            "outOfBallsLbl", UI("OutOfBalls", h), "bossPrefab", Popup("BossIncoming", "Boss!", false), "bonusStagePrefab", Popup("BonusStage", "Bonus stage!", false),
            "niceMessages", new[] { "nice_0", "nice_1", "nice_2", "nice_3" }, "nicePrefab", Popup("Nice", "", true), "levelStartPrefab", Popup("LevelStart", "Level", true),
            "scorePrefab", scorePopup, "poppingScoreDelta", 1, "sectionTimer", Text("SectionTimer", h), "levelTitle", levelTitle, "defaultLevelTitleLoc", "level_title",
            "backNotif", UI("BackNotif", h), "confirmBack", Add<UIConfirmPopup>(confirmGo, "appController", app), "shootTuto", UI("ShootTuto", h), "shootTutoReappearDelay", 3,
            "machineGunTuto", UI("MachineGunTuto", h), "endGameTimer", Text("EndGameTimer", h), "endGameMask", mask, "endGameMaskFullSize", 2000,
            "maskImage", Add<Image>(mask), "maskEndColor", Palette["red"], "maskStartColor", Palette["black"],
            "fireModeButtonA", FireButton("FireMode"), "fireModeButtonNoExtra", FireButton("FireModeNoExtra"));
        Btn("Quit", h, game.QuitGame);

        // Challenges
        var challengesGo = UI("Challenges", c, false);
        var challenges = Add<UIChallengesList>(challengesGo);
        var t = challengesGo.transform;
        var slotGo = UI("ChallengeSlot", prefabs);
        var tabGo = UI("GroupTab", prefabs);
        var locked = UI("Locked", t, false);
        Set(challenges, "appController", app, "title", Text("Title", t), "count", Text("Count", t), "groupBtnCont", UI("Groups", t), "cont", UI("List", t),
            "slotPrefab", Add<UIChallengeSlot>(slotGo, "animator", Add<Animator>(slotGo), "text", Add<TextWrapper>(slotGo), "button", Add<Button>(slotGo)),
            "groupBtnPrefab", Add<UIChallengeGroupBtn>(tabGo, "button", Add<Button>(tabGo), "on", UI("Selected", tabGo.transform), "off", UI("Unselected", tabGo.transform), "notif", UI("New", tabGo.transform)),
            "lockedCont", locked, "lockLvl", Counter("UnlockLevel", locked.transform));
        // Both arrows share NextGroup, with -1 for previous and 1 for next.
        Btn("PrevGroup", t, () => challenges.NextGroup(-1));
        Btn("NextGroup", t, () => challenges.NextGroup(1));
        Btn("Close", t, challenges.Hide);

        // Skins, with the locked skin popup
        var skinsGo = UI("Skins", c, false);
        var skins = Add<UISkinsSelection>(skinsGo, "appController", app);
        var lockedGo = UI("LockedSkin", c, false);
        var lockedSkin = Add<UILockedSkin>(lockedGo);
        var l = lockedGo.transform;
        var achievementCont = UI("Achievement", l);
        var purchaseCont = UI("Purchase", l);
        // Each achievement type maps to its localization key in Texts.
        DescriptionByType Desc(CTAchievementType type, string key) => Data<DescriptionByType>("type", type, "locKey", key);
        Set(lockedSkin, "appController", app, "thumb", Add<Image>(UI("Thumb", l)), "caption", Text("Caption", achievementCont.transform), "ratio", Text("Progress", achievementCont.transform),
            "descByType", new[] { Desc(CTAchievementType.LEVEL, "unlock_level"), Desc(CTAchievementType.CONSECUTIVE_DAYS, "unlock_days"), Desc(CTAchievementType.CHALLENGES, "unlock_challenges") },
            "achievementCont", achievementCont, "purchaseCont", purchaseCont, "purchaseCost", Counter("Cost", purchaseCont.transform));
        Btn("Buy", purchaseCont.transform, lockedSkin.Purchase);
        Btn("Close", l, lockedSkin.Hide);
        var tabs = UI("Tabs", skinsGo.transform);
        // Builds one skin panel with its tab and slot template; P is the panel type and S the slot
        // type.
        GameObject Panel<P, S>(string name, bool randomSlot) where P : UISkinsSubPanelBase where S : Component
        {
            var slot = UI(name + "Slot", prefabs);
            Add<Button>(slot);
            var tab = Btn(name + "Tab", tabs.transform);
            var go = UI(name, skinsGo.transform);
            var panel = Add<P>(go, "countText", Text("Count", go.transform), "cont", UI("Slots", go.transform), "lockedSkinPopup", lockedSkin, "buttonNotif", UI("New", tab.transform),
                "buttonAnim", Add<Animator>(tab.gameObject), "countLocKey", "skins_count", "addRandomSlot", randomSlot,
                "slotPrefab", Add<S>(slot, "thumbnails", new[] { Add<Image>(UI("Thumb", slot.transform)) }, "animator", Add<Animator>(slot), "gauge", UI("Gauge", slot.transform), "notif", UI("New", slot.transform)));
            // The tab's listener is added only here because it captures the panel created just
            // above.
            tab.onClick.AddListener(() => skins.OpenPanel(panel));
            return tab.gameObject;
        }
        // The canon tab's return value is unused; only the ambiance tab is handed to the skins
        // menu, and only ambiances add a random slot.
        Panel<UICanonSkinsPanel, UICanonSkinSlot>("Canons", false);
        Set(skins, "ambianceSkinsButton", Panel<UIAmbiancesSkinsPanel, UIAmbiancesSkinSlot>("Ambiances", true));
        Btn("Close", skinsGo.transform, skins.Hide);

        // Saga map
        var mapMenuGo = UI("SagaMap", c, false);
        var mapGo = UI("Map", mapMenuGo.transform);
        Set(mapGo.transform, "sizeDelta", new Vector2(1080, 1920));
        var levelButton = UI("LevelButton", prefabs);
        // The map shows 3 levels before and 6 after the player's, on a 1080-wide reference with a
        // 200 top margin.
        var map = Add<UISagaMap>(mapGo, "container", UI("Container", mapGo.transform), "levelsBefore", 3, "levelsAfter", 6, "refWidth", 1080, "marginTop", 200,
            "buttonPrefab", Add<UISagaMapButton>(levelButton, "button", Add<Button>(levelButton), "num", Counter(null, null, levelButton), "anim", Add<Animator>(levelButton)),
            "clouds", UI("Clouds", prefabs));
        var mapMenu = Add<UISagaMapMenu>(mapMenuGo, "appController", app, "map", map);
        Btn("Close", mapMenuGo.transform, mapMenu.Hide);

        // New skin toast, confirm popup, AR layer, banner background
        var notifGo = UI("SkinNotif", c);
        // Both titles start inactive.
        Add<UISkinNotif>(notifGo, "app", app, "canonTitle", Text("NewCanon", notifGo.transform, "New canon!", false), "ambianceTitle", Text("NewAmbiance", notifGo.transform, "New ambiance!", false),
            "thumb", Add<Image>(UI("Thumb", notifGo.transform)), "animator", Add<Animator>(notifGo));
        // Same component that the HUD received earlier as confirmBack.
        var confirm = confirmGo.GetComponent<UIConfirmPopup>();
        Text("Question", confirmGo.transform, "Quit the level?");
        Set(confirm, "confirmButton", Btn("Confirm", confirmGo.transform), "cancelButton", Btn("Cancel", confirmGo.transform));
        var arLayerGo = UI("ArLayer", c);
        var helpGo = UI("ArHelpPopup", c, false);
        var help = Add<UIMenu>(helpGo, "appController", app);
        Text("Help", helpGo.transform, "Point the camera at the floor");
        Btn("Close", helpGo.transform, help.Hide);
        var arLayer = Add<UIArLayer>(arLayerGo, "appController", app, "arNotFound", Text("ArNotFound", arLayerGo.transform, "Looking for the floor..."), "arHelpPopup", help);
        // Set after the layer exists because the help button's listener points at the layer's own
        // ArHelp.
        Set(arLayer, "arHelpButton", Btn("ArHelp", arLayerGo.transform, arLayer.ArHelp));
        var banner = UI("BannerBG", c);
        Add<UIBannerBG>(banner, "targetDefault", UI("Banner", banner.transform), "targetIphoneX", UI("BannerTall", banner.transform, false), "app", app);
        Add<DebugFingerTracking>(UI("FingerTracking", c), "rect", UI("Finger", c, false));

        // Seven menus are handed to the controller; the AR layer, skin toast, banner and finger
        // tracking are left out of the list.
        Add<UIMenusController>(canvasGo, "menus", new UIMenu[] { game, challenges, skins, lockedSkin, mapMenu, confirm, help });
    }
}

// The host: it does the Unity player's part for Winter's Awakening. It builds the prefabs and the two scenes in
// code (engine scene files are not written; missing art is a blank placeholder), runs frames, feeds keys and the
// mouse, and tells what the screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Game
{
    /// <summary>
    /// Size of one room cell in world units. Door markers sit half a cell from a piece's centre on
    /// each open side and spawn points a whole cell away, so a right-hand opening puts its door at
    /// (11.5, 0) and its spawn point at (23, 0).
    /// </summary>
    const float CellWidth = 23, CellHeight = 13;
    // RoomData.openings, GhostRoomDoorCollision.direction: up, right, down, left.
    static readonly Vector2[] sides = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };

    /// <summary>
    /// The ghost room prefab. Piece hands it to every SpawnPoint it makes, so BuildPrefabs must set
    /// it before building any piece. It is not inside a piece's tree, so an instantiated piece
    /// still points at this one object.
    /// </summary>
    public static GameObject ghostRoom;
    /// <summary>
    /// Prefabs built once per Start and read by BuildDungeon each time the dungeon scene is built,
    /// so BuildPrefabs must run before any scene loads.
    /// </summary>
    static GameObject floor, enemySpawner, sludge, vampire, pedestal, healthPedestal, staircase;
    static List<GameObject> handles, lHilts, sHilts, lShafts, sShafts;
    /// <summary>
    /// Materials by name. Curve looks its entries up here and throws on a name that is not among
    /// the eight.
    /// </summary>
    static Dictionary<string, Material> materials;

    // Builds the prefabs, registers the scenes in build order and loads scene 0.
    public static void Start(int? seed)
    {
        // Clearing the engine also empties the scene list, so the two AddScene calls below get
        // build indices 0 and 1 on every start.
        Engine.Reset();
        // With no seed, Random keeps its current generator, so layouts are not repeatable.
        if (seed.HasValue) Random.InitState(seed.Value);
        BuildPrefabs();
        SceneManager.AddScene("StartScreen", BuildStartScreen);
        SceneManager.AddScene("Dungeon", BuildDungeon);
        // LoadScene only marks scene 0 as pending, and the frame below builds it at its end. After
        // that frame its objects have had Awake and OnEnable, but their Start waits for the next
        // frame.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>
    /// Parenting comes before the position, so x and y are offsets from the parent. Activation is
    /// set last, after the tag and place.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, string tag = "Untagged", bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y);
        go.SetActive(active);
        return go;
    }

    // Adds a component and sets its fields, as the inspector would.
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        // Each field is looked up by name on T, public or not, and set by reflection. A name that
        // GetField cannot find, including a private field declared in a base class of T, gives
        // null, and the call throws.
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }

    static BoxCollider2D Box(GameObject go, float width, float height) => Add<BoxCollider2D>(go, ("size", new Vector2(width, height)));

    /// <summary>
    /// A visible object: a sprite renderer and a square collider whose side is size, for example
    /// 0.5 for the spit.
    /// </summary>
    static GameObject Seen(string name, GameObject parent = null, string tag = "Untagged", bool active = true, float size = 1)
    {
        GameObject go = Make(name, parent, tag: tag, active: active);
        Add<SpriteRenderer>(go);
        Box(go, size, size);
        return go;
    }

    // A room, end room or hallway with an opening for each bit of the pattern: a door marker on that edge and
    // a spawn point at the next cell's centre.
    static GameObject Piece(string name, int pattern, bool art, bool doorsGo)
    {
        GameObject piece = Make(name, tag: "RoomBoundaries");
        Box(piece, CellWidth, CellHeight);
        var openings = new bool[4];
        for (int i = 0; i < 4; i++)
        {
            if ((pattern >> i & 1) == 0) continue;
            openings[i] = true;
            GameObject door = Make("Door", piece, sides[i].x * CellWidth / 2, sides[i].y * CellHeight / 2, "Door");
            Box(door, 1, 1);
            if (doorsGo) Add<DoorDestroy>(door);
            GameObject spawnPoint = Make("SpawnPoint", piece, sides[i].x * CellWidth, sides[i].y * CellHeight);
            Box(spawnPoint, 1, 1);
            Add<SpawnPoint>(spawnPoint, ("ghostRoom", ghostRoom));
        }
        // openings[i] is true exactly for the set bits and is indexed like sides, so pattern 15
        // gives four true entries.
        Add<RoomData>(piece, ("openings", openings));
        if (art) Add<RoomArtGenerator>(piece, ("torchFlames", Seen("Torches", piece, active: false)));
        return piece;
    }

    static GameObject Pedestal(string name, Func<GameObject, GameObject> pointOfInterest)
    {
        GameObject root = Make(name);
        // The arguments are evaluated before Add runs, so the point-of-interest child and the 19
        // by 9 box both exist before NonSpawnerCollider is attached and gets them.
        Add<NonSpawnerCollider>(root, ("POI", pointOfInterest(root)), ("boxCollider2D", Box(root, 19, 9)));
        return root;
    }

    /// <summary>
    /// The weapon and its stats panel both start inactive. The panel sits 3 units above and holds
    /// the three labels, each a TextMeshPro on its own child.
    /// </summary>
    static GameObject Weapon(GameObject parent)
    {
        GameObject weapon = Make("Weapon", parent, tag: "Weapon", active: false);
        Box(weapon, 1.5f, 1.5f);
        GameObject stats = Make("StatsBackground", weapon, 0, 3, active: false);
        foreach (string text in new[] { "DamageText", "PlayerSpeedText", "AttackSpeedText" }) Add<TextMeshPro>(Make(text, stats));
        Add<ConstructWeapon>(weapon, ("statsWindow", stats));
        return weapon;
    }

    /// <summary>
    /// The three stats go only on BladeDamage. WeaponDamage and MaterialChooser get no fields set
    /// here.
    /// </summary>
    static GameObject Blade(string name, float attackDamage, float attackSpeed, float playerSpeed)
    {
        GameObject blade = Make(name, tag: "Blade");
        Add<SpriteRenderer>(blade);
        Box(blade, 0.4f, 1.6f);
        Add<MaterialChooser>(blade);
        Add<WeaponDamage>(blade);
        Add<BladeDamage>(blade, ("attackDamage", attackDamage), ("attackSpeed", attackSpeed), ("playerSpeed", playerSpeed));
        return blade;
    }

    static void BuildPrefabs()
    {
        ghostRoom = Make("GhostRoom");
        GhostRoom ghost = Add<GhostRoom>(ghostRoom);
        // There is one DoorCheck per side, at the same half-cell offsets as a piece's door
        // markers. Each is given its side index (0 up to 3 left) and the GhostRoom component.
        for (int i = 0; i < 4; i++)
            Add<GhostRoomDoorCollision>(Make("DoorCheck", ghostRoom, sides[i].x * CellWidth / 2, sides[i].y * CellHeight / 2), ("direction", i), ("ghostRoom", ghost));
        // Patterns 1 to 15 cover every non-empty set of openings, so each array holds 15 pieces
        // named like Room5, with the array index equal to the pattern minus 1.
        GameObject[] Pieces(string kind, bool art) => Enumerable.Range(1, 15).Select(pattern => Piece(kind + pattern, pattern, art, true)).ToArray();
        // These three fields are non-public and are set on the component that already exists.
        // Hallways are built without art.
        typeof(GhostRoom).GetField("Rooms", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ghost, Pieces("Room", true));
        typeof(GhostRoom).GetField("EndRooms", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ghost, Pieces("EndRoom", true));
        typeof(GhostRoom).GetField("Hallways", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ghost, Pieces("Hallway", false));

        floor = Make("Floor");
        enemySpawner = Make("EnemySpawner");
        // Each inner array becomes one Group, whose spawn positions are children of enemySpawner
        // at those offsets.
        List<Group> Groups(params (float x, float y)[][] groups) => groups
            .Select(g => new Group { spawnPositions = g.Select(p => Make("SpawnPosition", enemySpawner, p.x, p.y)).ToList() }).ToList();
        // The vertical groups are a left pair at x -6 and a right pair at x 6. The horizontal
        // groups are a top pair at y 3 and a bottom pair at y -3. The gates start inactive.
        Add<EnemySpawnerCollider>(enemySpawner, ("boxCollider2D", Box(enemySpawner, 19, 9)), ("gates", Seen("Gates", enemySpawner, active: false)),
            ("verticalGroup", Groups(new[] { (-6f, 2f), (-6f, -2f) }, new[] { (6f, 2f), (6f, -2f) })),
            ("horizontalGroup", Groups(new[] { (-4f, 3f), (4f, 3f) }, new[] { (-4f, -3f), (4f, -3f) })));

        GameObject spit = Seen("Spit", size: 0.5f);
        Add<Rigidbody2D>(spit);
        Add<SludgeSpitDamage>(spit, ("damage", 10f), ("spitSpeed", 6f));
        sludge = Seen("Sludge", tag: "Enemy");
        Add<Rigidbody2D>(sludge);
        // Clip lengths are in seconds, and clips loop. SlimeSpit lasts 0.5 s and sends SpitBoolean
        // to the sludge's scripts each time its play head passes 0.3 s.
        Animator slime = Add<Animator>(sludge, ("clips", new List<AnimationClip> { new AnimationClip("SlimeWalking", 1), new AnimationClip("SlimeSpit", 0.5f, (0.3f, "SpitBoolean")) }));
        Add<EnemyHealth>(sludge, ("health", 10f), ("immunityTime", 0.3f));
        Add<SludgeAI>(sludge, ("spit", spit), ("animator", slime), ("moveSpeed", 1.5f));

        GameObject bat = Seen("Bat", size: 0.8f);
        // The bat is its own prefab, not a child of the vampire. Its damage script gets the bat's
        // own collider as its hitbox.
        BatDamage batDamage = Add<BatDamage>(bat, ("damage", 10f), ("hitbox", bat.GetComponent<BoxCollider2D>()));
        Add<BatAI>(bat, ("batDamage", batDamage), ("moveSpeed", 8));
        vampire = Seen("Vampire", tag: "Enemy");
        Add<EnemyHealth>(vampire, ("health", 15f), ("immunityTime", 0.3f));
        // These are the vampire's own components, so an instantiated vampire gets references to
        // its copies, not to the prefab's.
        Add<VampireAI>(vampire, ("bat", bat), ("spriteRenderer", vampire.GetComponent<SpriteRenderer>()), ("boxCollider2D", vampire.GetComponent<BoxCollider2D>()));

        pedestal = Pedestal("WeaponPedestal", Weapon);
        // Both points of interest start inactive and carry the tags HealthPotion and Staircase.
        // The stairs are 2 units square.
        healthPedestal = Pedestal("HealthPedestal", root => Seen("HealthPotion", root, "HealthPotion", false));
        staircase = Pedestal("Staircase", root => Seen("Stairs", root, "Staircase", false, 2));

        GameObject Handle(string name)
        {
            GameObject handle = Make(name);
            Add<SpriteRenderer>(handle);
            Add<MaterialChooser>(handle);
            return handle;
        }
        // The handle prefabs come in the order long hilt, short hilt, long shaft, short shaft.
        // Each has a sprite and a MaterialChooser but no collider.
        handles = new[] { "LongHilt", "ShortHilt", "LongShaft", "ShortShaft" }.Select(Handle).ToList();
        // There is one blade per handle kind, with the arguments damage, attack speed and player
        // speed. The short hilt blade has 1, 2 and 0.5, and the others have 0 player speed.
        lHilts = new List<GameObject> { Blade("LongHiltBlade", 2, 1, 0) };
        sHilts = new List<GameObject> { Blade("ShortHiltBlade", 1, 2, 0.5f) };
        lShafts = new List<GameObject> { Blade("LongShaftBlade", 3, 1, 0) };
        sShafts = new List<GameObject> { Blade("ShortShaftBlade", 2, 1.5f, 0) };
        materials = new[] { "Rusty", "PigIron", "Bone", "Bronze", "Steel", "Cobalt", "Peridot", "Mithril" }.ToDictionary(m => m, m => new Material(m));
    }

    /// <summary>
    /// doesInverse is derived: it is true only when intervalValue is above 0. So PigIron and
    /// Cobalt, with 4, get it, and the six materials left at 0 do not.
    /// </summary>
    static MaterialData Curve(string material, int startValue, int endValue, int exponentialStart, int exponentialEnd, int fadeOutValue, int intervalValue = 0) =>
        new MaterialData
        {
            material = materials[material], startValue = startValue, endValue = endValue, exponentialStart = exponentialStart,
            exponentialEnd = exponentialEnd, fadeOutValue = fadeOutValue, doesInverse = intervalValue > 0, intervalValue = intervalValue
        };

    static void BuildStartScreen()
    {
        GameObject screen = Make("StartScreen");
        // The image starts transparent and disabled, so Status reports its alpha as 0.00 until
        // something enables it.
        Image loadingScreen = Add<Image>(Make("LoadingScreen", screen), ("color", new Color(0, 0, 0, 0)), ("enabled", false));
        Add<StartScreen>(screen, ("loadingScreen", loadingScreen));
    }

    /// <summary>
    /// This runs on every load of the Dungeon scene and builds fresh scene objects. The enemies,
    /// pedestals, blades and materials it uses are the shared prefabs from BuildPrefabs.
    /// </summary>
    static void BuildDungeon()
    {
        GameObject manager = Make("RoomManager");
        RoomManager roomManager = Add<RoomManager>(manager, ("enemyRoomPrefabs", new List<GameObject> { floor }),
            ("enemies", new List<GameObject> { sludge, vampire }), ("enemySpawnPoints", new List<GameObject> { enemySpawner }),
            ("staircase", staircase), ("pedestal", pedestal), ("healthPedestal", healthPedestal));
        MaterialHolder materialHolder = Add<MaterialHolder>(manager,
            ("negativeMaterials", new List<MaterialData> { Curve("Rusty", 100, 20, 1, 10, 20), Curve("PigIron", 10, 60, 1, 6, 30, 4), Curve("Bone", 5, 40, 3, 8, 30), Curve("Bronze", 1, 30, 5, 10, 30) }),
            ("positiveMaterials", new List<MaterialData> { Curve("Steel", 100, 20, 11, 20, 20), Curve("Cobalt", 10, 60, 11, 16, 30, 4), Curve("Peridot", 5, 40, 13, 18, 30), Curve("Mithril", 1, 20, 15, 20, 20) }),
            ("handleObjects", handles.Select(h => new HandleObjectData { prefab = h, yOffset = 1 }).ToList()),
            ("lHiltObjects", lHilts), ("sHiltObjects", sHilts), ("lShaftObjects", lShafts), ("sShaftObjects", sShafts));
        Add<SingletonManager>(manager, ("roomManager", roomManager), ("materialHolder", materialHolder));

        // The MainCamera tag makes this Camera.main. An orthographic size of 6.5 is half of
        // CellHeight, so the view is one cell tall. At 16:9 it is about 23.1 wide, close to
        // CellWidth.
        GameObject cameraObject = Make("Main Camera", tag: "MainCamera");
        Camera camera = Add<Camera>(cameraObject, ("orthographicSize", 6.5f));
        Add<CameraSingletonManager>(cameraObject);
        Add<CameraAspectRatioFix>(cameraObject);
        // The canvas is a child of the camera, so Status finds the health bar slider through
        // GetComponentInChildren.
        GameObject canvas = Make("Canvas", cameraObject);
        // Unlike the start screen's, this loading screen is opaque black and enabled from the
        // start.
        Add<Image>(Make("LoadingScreen", canvas), ("color", new Color(0, 0, 0, 1)));
        GameObject compiling = Make("Compiling", canvas, active: false);
        Add<CompilingLevelText>(compiling, ("textComponent", Add<TextMeshProUGUI>(compiling)), ("phaseInterval", 0.5f));
        GameObject healthBar = Make("HealthBar", canvas);
        Add<HealthBar>(healthBar, ("slider", Add<Slider>(healthBar, ("value", 100f))));

        // Cyrus starts 3 units left of the opening room's centre, and his WeaponHolder child sits
        // 0.5 to his right.
        GameObject cyrus = Make("Cyrus", x: -3, tag: "Player");
        Add<Rigidbody2D>(cyrus, ("linearDamping", 10f));
        Box(cyrus, 1, 1);
        Add<PlayerHealth>(cyrus, ("health", 100f));
        Animator animator = Add<Animator>(cyrus, ("clips", new List<AnimationClip>
            { new AnimationClip("CyrusIdleV2", 1), new AnimationClip("CyrusWalkingV2", 0.8f), new AnimationClip("CyrusDodge", 0.3f) }));
        PlayerMovement movement = Add<PlayerMovement>(cyrus, ("animator", animator), ("weaponHolder", Make("WeaponHolder", cyrus, 0.5f)));
        PlayerRotate rotate = Add<PlayerRotate>(cyrus, ("playerMovement", movement), ("mainCamera", camera));
        Add<PlayerAttack>(cyrus, ("playerMovement", movement), ("playerRotate", rotate), ("attackDegrees", 90));

        // Pattern 15 gives the opening room all four openings. It gets no art, and its door
        // markers get no DoorDestroy.
        Piece("OpeningRoom", 15, false, false);
    }

    // One line of input: start, quit, mouse X Y, wait N, or controls held for N frames (w d 20, e, space, click).
    public static void Command(string line)
    {
        // If the last word is a number, it is the frame count, otherwise one frame is run. For
        // example, "w d 20" holds W and D for 20 frames, and "wait 30" runs 30 frames.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        int frames = int.TryParse(words[^1], out int count) ? count : 1;
        switch (words[0])
        {
            case "start":
                // With no StartScreen in the world, as in the dungeon, nothing is called, but the
                // frames still run.
                Object.FindObjectsOfType<StartScreen>().FirstOrDefault()?.StartGame();
                break;
            case "quit":
                Object.FindObjectsOfType<StartScreen>().FirstOrDefault()?.Quit();
                // Returns before any frame runs, so the world does not advance on quit.
                return;
            case "mouse":
                // Needs two numbers after "mouse", and a missing one throws. frames is forced to 1
                // because the last word is the Y coordinate: "mouse 960 540" would otherwise run
                // 540 frames.
                Mouse.current.position.value = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                frames = 1;
                break;
            case "wait":
                break;
            default:
                // Numbers are dropped, "click" becomes the left mouse button, and every other word
                // becomes a keyboard path, so "space" gives <Keyboard>/space.
                var controls = words.Where(w => !int.TryParse(w, out _)).Select(w => w == "click" ? "<Mouse>/leftButton" : "<Keyboard>/" + w).ToList();
                controls.ForEach(InputSystem.Press);
                Engine.Frames(frames);
                // Controls are released only after all the frames, so a plain "e" is held for
                // exactly its one frame.
                controls.ForEach(InputSystem.Release);
                return;
        }
        Engine.Frames(frames);
    }

    // What the screen would show.
    public static string Status()
    {
        var text = new StringBuilder();
        Scene scene = SceneManager.GetActiveScene();
        text.Append($"frame {Time.frameCount}, scene {scene.buildIndex} {scene.name}");
        // Only the dungeon scene has a RoomManager, so on the title screen the line has no depth
        // or level fields.
        RoomManager roomManager = GameObject.Find("RoomManager")?.GetComponent<RoomManager>();
        if (roomManager != null)
            text.Append($", depth {roomManager.GetComponent<MaterialHolder>().currentDepth}, pieces placed {Object.FindObjectsOfType<RoomData>().Length}" +
                (roomManager.loadPlayer ? ", level ready" : ", level building"));
        Image loadingScreen = GameObject.Find("LoadingScreen")?.GetComponent<Image>();
        // A disabled image reports alpha 0 whatever its colour, shown with two decimals.
        if (loadingScreen != null) text.Append($", loading screen alpha {(loadingScreen.enabled ? loadingScreen.color.a : 0):0.00}");
        if (Application.quitRequested) text.Append(", quit");
        GameObject player = GameObject.Find("Cyrus");
        if (player != null)
        {
            var movement = player.GetComponent<PlayerMovement>();
            var animator = player.GetComponent<Animator>();
            // The current state is matched against the clip names, and with no state the line says
            // none.
            string animation = animator.clips.FirstOrDefault(c => animator.GetCurrentAnimatorStateInfo(0).IsName(c.name))?.name ?? "none";
            // Facing comes from the sign of localScale.x, and 0 counts as left.
            text.Append($"\nCyrus at {(Vector2)player.transform.position}, health {player.GetComponent<PlayerHealth>().health}, " +
                $"facing {(player.transform.localScale.x > 0 ? "right" : "left")}, {animation}, speed {movement.moveSpeed}, swing {player.GetComponent<PlayerAttack>().totalDuration}s");
            WeaponDamage inHand = movement.activeWeapon?.GetComponentInChildren<WeaponDamage>();
            if (inHand != null) text.Append($"\nin hand: damage {inHand.attackDamage}, attack speed {inHand.attackSpeed}, player speed {inHand.playerSpeed}");
            text.Append($"\ncursor {(Cursor.visible ? "visible" : "hidden")} {Cursor.lockState}, frame cap {Application.targetFrameRate}");
        }
        Camera camera = Camera.main;
        if (camera != null)
        {
            Vector3 center = camera.transform.position;
            // The view is taken as 16:9 whatever Screen or camera.rect say, so a size of 6.5 gives
            // a half-width of about 11.56. Points exactly on the edge count as in view.
            float halfHeight = camera.orthographicSize, halfWidth = halfHeight * 16 / 9;
            bool InView(Component c) => Math.Abs(c.transform.position.x - center.x) <= halfWidth && Math.Abs(c.transform.position.y - center.y) <= halfHeight;
            text.Append($"\ncamera at {(Vector2)center}, view {camera.rect}, health bar {camera.GetComponentInChildren<Slider>()?.value}");
            // Only enabled sprites whose position is in view are listed, each with its material
            // name when one is set.
            foreach (var sprite in Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && InView(s)))
                text.Append($"\n  {sprite.gameObject.name}{(sprite.material == null ? "" : " " + sprite.material.name)} at {(Vector2)sprite.transform.position}");
            // Labels use the same position test, including the UI text under the canvas, and are
            // printed with their text and colour as bytes.
            foreach (var label in Object.FindObjectsOfType<TMP_Text>().Where(InView))
                text.Append($"\n  {label.gameObject.name} \"{label.text}\" {(Color32)label.color}");
        }
        return text.ToString();
    }
}

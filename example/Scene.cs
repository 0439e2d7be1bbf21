/*
 * Builds the racing scene in code: a ground and an obstacle on the obstacle layer, three
 * checkpoints, three racers, the game manager, the four-tab upgrade menu, three point generators,
 * a fading light and an effect loop. Load sets every reference before running a frame, because
 * GameManager.Start reads the players and colours by index and the player loop calls Awake and
 * Start only inside that first frame. The point generators are filled after that frame. Run steps
 * the player loop in fixed 1/60-second frames for both Load and the example's commands.
 */
using System.Linq;
using PolygonArsenal;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene as Unity would load it, made of the real classes; art is blank placeholders.
/// </summary>
public class Scene
{
    /// <summary>
    /// The layer of the ground and the obstacles, which the players' rays look for.
    /// </summary>
    public const int obstacleLayer = 8;

    public GameManager gameManager;
    public IncrementalManager menu;
    /// <summary>
    /// Index 0 is the racer at x 0, which GameManager.Start makes the pointer-steered one; the
    /// racers at x -10 and 10 are steered by the AI.
    /// </summary>
    public Player[] players;
    /// <summary>
    /// Kept in the order circle, rectangle, box, which Print reads by index.
    /// </summary>
    public PointGenerator[] generators;
    public Light light;

    /// <summary>
    /// Builds the scene, runs its first frame, then fills the point generators as the editor's
    /// button does.
    /// </summary>
    public static Scene Load()
    {
        var scene = new Scene();
        new GameObject("InputManager").AddComponent<InputManager>();

        // Taken as a box of its scale, it spans z -100 to 1100 with its top at y -4, below the
        // racers' bottoms at y -0.5.
        Box("Ground", new Vector3(0, -5, 500), new Vector3(400, 2, 1200), obstacleLayer);
        // At z 45, between the checkpoints at 30 and 60, and spanning x -3 to 3, so only the
        // middle racer's starting lane at x 0 runs into it.
        Box("Obstacle", new Vector3(0, 0, 45), new Vector3(6, 6, 2), obstacleLayer);
        // AIPlayer.GetTarget picks the nearest of these with a greater z, so a racer at z 0 heads
        // for 8, one at z 40 for 60, and past 60 it gets null.
        foreach (float z in new[] { 8f, 30f, 60f })
        {
            // These stay on layer 0, outside the racers' underground mask.
            GameObject checkPoint = Box("Checkpoint", new Vector3(0, 0, z), new Vector3(300, 100, 1));
            checkPoint.tag = "Checkpoint";
            checkPoint.AddComponent<CheckPoint>();
        }

        // One object serves as the add-point prefab for all three racers; it stays in the scene as
        // an active object with only its Transform.
        var addPoint = new GameObject("Add point");
        scene.players = new[] { 0f, -10f, 10f }.Select(x => Racer(x, addPoint)).ToArray();
        scene.gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        scene.gameManager.players = scene.players;
        // One colour set per racer: GameManager.Start indexes this array with each player's index,
        // so it needs at least as many entries as players.
        scene.gameManager.playerColors = new[] { Color.red, Color.yellow, Color.blue }.Select(c => new PlayerColors { color1 = c, color2 = Color.black, color3 = c }).ToArray();
        scene.gameManager.touchUI = new GameObject("Touch hint");
        // Starts hidden; GameManager.ShowTouchUI is what turns it on.
        scene.gameManager.touchUI.SetActive(false);

        IncrementalManager menu = scene.menu = new GameObject("IncrementalManager").AddComponent<IncrementalManager>();
        menu.incrementalPanel = new GameObject("Panel");
        // The panel starts 640 wide and 0 high; Print reports its height and y position.
        menu.incrementalPanel.AddComponent<RectTransform>().sizeDelta = new Vector2(640, 0);
        // Four tabs but IncrementalItem names only three upgrades, so tab 3, Options, has no
        // upgrade and an empty description.
        string[] titles = { "Speed", "Acceleration", "Earning", "Options" };
        string[] descriptions = { "speed", "boost", "coins a point", "" };
        menu.incrementalButton = new Button[4];
        menu.incrementalMenu = new IncrementalMenu[4];
        for (int i = 0; i < 4; i++)
        {
            var tab = new GameObject("Tab " + i);
            tab.AddComponent<Image>();
            new GameObject("Icon").AddComponent<Image>().transform.SetParent(tab.transform);
            menu.incrementalButton[i] = tab.AddComponent<Button>();
            // Each tab's menu entry holds the same Button that was just added to the tab.
            menu.incrementalMenu[i] = new IncrementalMenu { button = menu.incrementalButton[i], title = titles[i], description = descriptions[i], icon = new Sprite(), notification = new GameObject("Notification") };
        }
        menu.text_actualMoney = Label();
        menu.text_incrementalLvl = Label();
        menu.text_incrementalTitle = Label();
        menu.text_incrementalDescription = Label();
        menu.text_incrementalPercent = Label();
        // Two price labels; Print shows only the first.
        menu.nextIncrementalPrice = new[] { Label(), Label() };
        menu.buyButtonActive = new GameObject("Buy");
        menu.buyButtonUnactive = new GameObject("Buy (inactive)");
        menu.tutorial = new GameObject("Tutorial");
        menu.filigrane = new GameObject("Watermark").AddComponent<Image>();
        menu.optionPanel = new GameObject("Options");
        // Both curves start at level 1, the level SaveManager reports for an upgrade never bought;
        // at level 20 the price key is 100 and the percent key 190.
        menu.incremental_Price = new AnimationCurve(new Keyframe(1, 1), new Keyframe(2, 2.7f), new Keyframe(3, 4), new Keyframe(20, 100));
        menu.incremental_Percent = new AnimationCurve(new Keyframe(1, 0), new Keyframe(2, 10), new Keyframe(3, 20), new Keyframe(20, 190));
        menu.color_backActive = menu.color_iconActive = Color.yellow;
        menu.color_backUnactive = menu.color_iconUnactive = Color.black;

        var circle = new GameObject("Circle").AddComponent<PointGeneratorCircle>();
        circle.m_Radius = 3;
        circle.m_LineOffset = 1;
        circle.m_PointOffset = 1;
        circle.m_HalfAngle = 90;
        circle.m_Direction = new Vector2(0, 1);
        var rectangle = new GameObject("Rectangle").AddComponent<PointGeneratorRectangle>();
        rectangle.m_Size = new Vector2(4, 2);
        rectangle.m_PointOffset = 1;
        var box = new GameObject("Box").AddComponent<PointGeneratorParallelepiped>();
        box.m_Size = new Vector3(2, 2, 2);
        box.m_PointOffset = 1;
        box.m_HasNoise = true;
        box.m_Noise = 0.1f;
        scene.generators = new PointGenerator[] { circle, rectangle, box };

        scene.light = new GameObject("Flash").AddComponent<Light>();
        scene.light.intensity = 2;
        scene.light.gameObject.AddComponent<PolygonLightFade>().life = 5;
        var loop = new GameObject("Loop").AddComponent<PolygonLoopScript>();
        loop.transform.position = new Vector3(0, 5, 30);
        // Copies of this object get the name Effect(Clone), which is what Print counts.
        loop.chosenEffect = new GameObject("Effect");

        // This frame runs Awake and Start of everything built above, so GameManager has
        // initialised the players and set the Waiting phase before the generators are filled.
        Run(1 / 60f);
        foreach (PointGenerator generator in scene.generators)
        {
            generator.Generate();
        }
        return scene;
    }

    /// <summary>
    /// Runs frames at 60 a second for that many seconds.
    /// </summary>
    public static void Run(float _seconds)
    {
        // The frame count is seconds times 60 rounded to an integer: 1/60 gives 1 frame, 0.5 gives
        // 30, and anything below 1/120 gives none.
        for (int i = 0; i < Mathf.RoundToInt(_seconds * 60); i++)
        {
            PlayerLoop.RunFrame(1 / 60f);
        }
    }

    public static GameObject Box(string _name, Vector3 _position, Vector3 _size, int _layer = 0)
    {
        var box = new GameObject(_name) { layer = _layer };
        box.transform.position = _position;
        box.transform.localScale = _size;
        // Every box gets a collider, so racers, checkpoints, ground and obstacle can all raise
        // triggers against one another.
        box.AddComponent<Collider>();
        return box;
    }

    static Player Racer(float _x, GameObject _addPoint)
    {
        GameObject body = Box("Player", new Vector3(_x, 0, 0), new Vector3(1, 1, 1));
        Player player = body.AddComponent<Player>();
        player.animator = body.AddComponent<Animator>();
        player.playerRenderer = body.AddComponent<Renderer>();
        player.playerRenderer.materials = Enumerable.Range(0, 6).Select(_ => new Material()).ToArray();
        player.feverTrail = body.AddComponent<TrailRenderer>();
        player.smoke = body.AddComponent<ParticleSystem>();
        player.addPointPrefab = _addPoint;
        new GameObject("Smoke First").transform.SetParent(body.transform);
        player.crownPosition = new GameObject("Crown").transform;
        player.crownPosition.SetParent(body.transform);
        // The crown sits 2 units above the racer's centre and, as a child, follows the racer's
        // position.
        player.crownPosition.localPosition = new Vector3(0, 2, 0);
        player.speedDirection = Vector3.forward;
        // 1 << 8 is the mask 256, which selects only the obstacle layer of the ground and
        // obstacle.
        player.checkUndergroundLayers = 1 << obstacleLayer;
        return player;
    }

    static Text Label()
    {
        return new GameObject("Text").AddComponent<Text>();
    }
}

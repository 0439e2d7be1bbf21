/*
 * Drives the game's scene frame by frame and checks the results through assertions. Each test
 * calls Load, which destroys every game object, nulls the EventManager fields, rewrites the saved
 * settings and builds a new scene whose player deaths add to the deaths field. Frame advances one
 * sixtieth of a second. Race loads a scene, starts the race and places a racer. Place moves a
 * racer and runs one frame so that checkpoints and crashes react to the new spot. The constructor
 * resets the static Constants flags and the pointer, because statics outlive each test instance
 * and every test depends on them.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PolygonArsenal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The tests share the engine's objects, the events and the game phase, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each job of the game, then the rules the jobs rest on, each through the example's
/// scene driven by frames.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Deaths reported through OnPlayerDead; xUnit builds a new instance for each test, so this
    /// starts at zero, but a second Load in the same test does not reset it.
    /// </summary>
    int deaths;

    public JobTests()
    {
        // Fixes number formatting to the invariant culture, so strings such as "6.60" come out
        // with a dot on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // A speed setting of 0 gives the unscaled speed, multiplier 1, as
        // SpeedSettingScalesTheRace expects.
        Constants.force_selectSpeed = 0;
        Constants.force_alwaysFirst = Constants.force_invinsible = false;
        Input.mouseHeld = false;
    }

    /// <summary>
    /// Unloads the last scene and loads a new one over the saved game given (null keeps the one
    /// saved), as a new run would.
    /// </summary>
    Scene Load(string _prefs = "")
    {
        // DestroyImmediate removes the objects at once, so the searches that the new scene runs
        // find none of the old ones.
        foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>())
        {
            Object.DestroyImmediate(gameObject);
        }
        // Each public field is set through a null target, so all of them must be static; this
        // drops the handlers of the last scene, including its deaths counter.
        foreach (FieldInfo field in typeof(EventManager).GetFields())
        {
            field.SetValue(null, null);
        }
        // The default string has no lines, so the saved game starts empty; null leaves
        // PlayerPrefs.txt as the last test wrote it, so the file can be read back.
        if (_prefs != null)
        {
            PlayerPrefs.DeleteAll();
            // "money=100\nincremental1=2" becomes money → "100" and incremental1 → "2", stored as
            // strings that GetInt later parses.
            foreach (string[] pair in _prefs.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('=')))
            {
                PlayerPrefs.SetString(pair[0], pair[1]);
            }
        }
        Scene scene = Scene.Load();
        // Subscribed only after Scene.Load, because the events were nulled just above.
        EventManager.OnPlayerDead += _player => deaths++;
        return scene;
    }

    static void Frame() => Scene.Run(1 / 60f);

    [Fact]
    public void TabShowsItsUpgradeFromTheSavedLevelsMoneyAndCurves()
    {
        // With 100 money and acceleration at level 2, opening tab 1 shows the boost with two
        // decimals (6.60) and a next price of 120.
        IncrementalManager menu = Load("money=100\nincremental1=2").menu;
        menu.SelectMenu(1);
        Assert.Equal("100", menu.text_actualMoney.text);
        Assert.Equal("等级.2", menu.text_incrementalLvl.text);
        Assert.Equal("Acceleration", menu.text_incrementalTitle.text);
        Assert.Equal("6.60 boost", menu.text_incrementalDescription.text);
        Assert.Equal("+ 10 %", menu.text_incrementalPercent.text);
        // The open tab's icon also serves as the background sprite.
        Assert.Same(menu.incrementalMenu[1].icon, menu.filigrane.sprite);
        Assert.Equal("120", menu.nextIncrementalPrice[1].text);
        // 100 money is below the 120 price, so the buy button stays hidden.
        Assert.False(menu.buyButtonActive.activeSelf);
        // Level 2 keeps the first-purchase hint off, though tab 0 is affordable.
        Assert.False(menu.tutorial.activeSelf);
        // Tab 0 costs 60, tab 2 costs 150, and tab 3 costs nothing yet is never for sale.
        Assert.Equal(new[] { true, false, false, false }, menu.incrementalMenu.Select(m => m.notification.activeSelf));
        // Only the open tab, 1, is coloured yellow.
        Assert.Equal(new[] { Color.black, Color.yellow, Color.black, Color.black }, menu.incrementalButton.Select(b => b.GetComponent<Image>().color));
    }

    [Fact]
    public void BuyingTakesThePriceRaisesTheLevelAndIsSaved()
    {
        IncrementalManager menu = Load("money=100\nincremental2=2").menu;
        // The price curve gives 2.7 at level 2, rounded to 3 before the multiplier: 3 x 20 = 60.
        menu.BuyIncrementalLevel();
        // 100 − 60 leaves 40.
        Assert.Equal("40", menu.text_actualMoney.text);
        Assert.Equal("等级.2", menu.text_incrementalLvl.text);
        // The new money is already in the file right after the purchase.
        Assert.Contains("money=40", File.ReadAllLines("PlayerPrefs.txt"));
        // Passing null keeps the saved file, so the reloaded menu reads the 40 back.
        menu = Load(null).menu;
        Assert.Equal("40", menu.text_actualMoney.text);
        Assert.Equal("等级.2", menu.text_incrementalLvl.text);
    }

    [Fact]
    public void OptionTabOpensWhileWaitingButNotDuringARace()
    {
        Scene scene = Load();
        scene.menu.SelectMenu(3);
        // Tab 3 opens the option panel only while the phase is Waiting.
        Assert.True(scene.menu.optionPanel.activeSelf);
        scene.menu.SelectMenu(0);
        scene.gameManager.StartGame();
        scene.menu.SelectMenu(3);
        Assert.False(scene.menu.optionPanel.activeSelf);
    }

    [Fact]
    public void ChoosingTheOpenTabAgainDoesNothing()
    {
        IncrementalManager menu = Load("money=100\nincremental2=2").menu;
        // The saved money changes without the menu knowing it.
        PlayerPrefs.SetString("money", "500");
        // Tab 0 is already open, so choosing it again leaves the shown 100; switching to tab 1
        // rereads the saved 500.
        menu.SelectMenu(0);
        Assert.Equal("100", menu.text_actualMoney.text);
        menu.SelectMenu(1);
        Assert.Equal("500", menu.text_actualMoney.text);
    }

    [Fact]
    public void PanelSlidesClosedWhenTheRaceStartsAndOpensOnInitialize()
    {
        Scene scene = Load();
        RectTransform panel = scene.menu.incrementalPanel.GetComponent<RectTransform>();
        // Open, the panel is 70 high at y 35; closed, it is 20 high at y 10, so y stays at half
        // the height.
        Assert.Equal((70, 35), (panel.sizeDelta.y, panel.anchoredPosition.y));
        scene.gameManager.StartGame();
        Scene.Run(0.5f);
        // Halfway through the slide the height lies strictly between the two ends.
        Assert.InRange(panel.sizeDelta.y, 21, 69);
        Scene.Run(0.55f);
        Assert.Equal((20, 10), (panel.sizeDelta.y, panel.anchoredPosition.y));
        // Initialize slides the panel back open over about the same second.
        scene.gameManager.Initialize();
        Scene.Run(1.05f);
        Assert.Equal((70, 35), (panel.sizeDelta.y, panel.anchoredPosition.y));
    }

    [Fact]
    public void FirstPurchaseHintSelectsTheAffordableTabAndShowsTheTouchHintAFrameLater()
    {
        Scene scene = Load("money=100");
        // 100 money and no levels bought, so the purchase hint shows while the touch hint waits.
        Assert.True(scene.menu.tutorial.activeSelf);
        Assert.False(scene.gameManager.touchUI.activeSelf);
        scene.menu.SelectMenu(2);
        // Tab 2 holds the Speed upgrade.
        Assert.Equal("Speed", scene.menu.text_incrementalTitle.text);
        Frame();
        // The touch hint appears only after the next frame.
        Assert.True(scene.gameManager.touchUI.activeSelf);
    }

    [Fact]
    public void UpgradeValuesFollowTheLevelsAndCurves()
    {
        IncrementalManager menu = Load("incremental0=2\nincremental1=2\nincremental2=2").menu;
        Assert.Equal(11, menu.GetIncrementalForce(IncrementalItem.MaxSpeed), 3);
        Assert.Equal(6.6, menu.GetIncrementalForce(IncrementalItem.Acceleration), 3);
        Assert.Equal(510, menu.GetIncrementalForce(IncrementalItem.MoneyEarning), 3);
        // The bounds are 0.8 and 1.2 times the 510 earning force.
        Assert.InRange(menu.GetIncrementalEarning(), 408UL, 612UL);
        // 15.3 is 510 × 0.03.
        Assert.Equal(15.3, menu.GetIncrementalOfflineEarning(), 3);
    }

    [Fact]
    public void RoundGoesFromWaitingToPlayingToShowScoreWhenTheSteeredPlayerDiesAndBack()
    {
        Scene scene = Load();
        int gameOvers = 0;
        EventManager.OnGameOver += () => gameOvers++;
        Player[] players = scene.players;
        // Player 0 is steered by hand and the other two by AI.
        Assert.Equal(new[] { PlayerControl.Manual, PlayerControl.Automatic, PlayerControl.Automatic }, players.Select(p => p.playerControl));
        Assert.Equal(Color.yellow, players[1].playerRenderer.materials[1].color);
        Assert.Equal(GamePhase.Waiting, GameManager.gamePhase);
        scene.gameManager.StartGame();
        // Colliders are enabled by StartGame and disabled again by Initialize.
        Assert.True(players[0].GetComponent<Collider>().enabled);
        // An AI racer's death leaves the round running; only the manual player's death ends it and
        // raises OnGameOver once.
        EventManager.OnPlayerDead(players[1]);
        Assert.Equal(GamePhase.Playing, GameManager.gamePhase);
        EventManager.OnPlayerDead(players[0]);
        Assert.Equal((GamePhase.ShowScore, 1), (GameManager.gamePhase, gameOvers));
        scene.gameManager.Initialize();
        Assert.Equal(GamePhase.Waiting, GameManager.gamePhase);
        Assert.False(players[0].GetComponent<Collider>().enabled);
    }

    [Fact]
    public void DragSteersTheRacerWhichMovesByTheSpeedForceTiltsAndStaysOnTheTrack()
    {
        Player racer = Load().players[0];
        GameManager.Instance.StartGame();
        // The first held frame records the pointer at x 500; moving it to 800 in the next frame is
        // a drag to the right.
        Input.mouseHeld = true;
        Input.mousePosition = new Vector3(500, 500, 0);
        Frame();
        Input.mousePosition = new Vector3(800, 500, 0);
        Frame();
        Assert.NotEqual(Quaternion.identity, racer.transform.rotation);
        Scene.Run(1);
        // After one second the racer has moved to positive x and forward along z.
        Assert.InRange(racer.transform.position.x, 1.2, 1.5);
        Assert.InRange(racer.transform.position.z, 3.5, 3.7);
        // Half a unit short of x 150, the racer is expected to stop exactly at 150.
        racer.transform.position = new Vector3(149.5f, 0, 0);
        Scene.Run(1);
        Assert.Equal(150, racer.transform.position.x);
    }

    [Fact]
    public void AIHeadsForTheNextCheckpointAndPassesIt()
    {
        Scene scene = Load();
        Player racer = scene.players[1];
        // Before the start, racer 1's next checkpoint lies at z 8.
        Assert.Equal(8, AIPlayer.GetTarget(racer.transform.position).transform.position.z);
        scene.gameManager.StartGame();
        Scene.Run(3);
        Assert.InRange(racer.transform.position.x, -9, 9);
        // Three seconds later it is past z 8 with a boost, still within x ±9, and aims for the
        // checkpoint at z 30.
        Assert.True(racer.transform.position.z > 8.5 && racer.addSpeed > 0);
        Assert.Equal(30, AIPlayer.GetTarget(racer.transform.position).transform.position.z);
    }

    [Fact]
    public void AIGoesStraightPastTheLastCheckpointAndSteersAroundWhatItsRaysHit()
    {
        // The obstacle spots lie 10 units ahead of the z 200 start: one straight ahead and one 8
        // units to each side.
        Vector3 ahead = new Vector3(100, 0, 210), left = new Vector3(92, 0, 210), right = new Vector3(108, 0, 210);
        // No checkpoint lies beyond z 200, so GetTarget gives null.
        Assert.Null(AIPlayer.GetTarget(new Vector3(100, 0, 200)));
        Vector3 clear = Steer();
        // With nothing hit, the racer heads straight along +z.
        Assert.True(clear.z > 0 && clear.x == 0 && clear.y == 0);
        // Blocked ahead, it turns to negative x; with the left blocked too, to positive x; with
        // all three blocked, it turns upward.
        Assert.True(Steer(ahead).x < 0);
        Assert.True(Steer(ahead, left).x > 0);
        Assert.True(Steer(ahead, left, right).y > 0);
    }

    /// <summary>
    /// The direction an AI racer takes in a tenth of a second from far past the last checkpoint,
    /// with obstacles around it.
    /// </summary>
    Vector3 Steer(params Vector3[] _obstacles)
    {
        Player racer = Race(1, new Vector3(100, 0, 200));
        foreach (Vector3 obstacle in _obstacles)
        {
            // Each obstacle is a 2-unit box on the obstacle layer, which Physics.Raycast tests
            // against the racer's layer mask.
            Scene.Box("Obstacle", obstacle, new Vector3(2, 2, 2), Scene.obstacleLayer);
        }
        Scene.Run(0.1f);
        return racer.direction;
    }

    [Fact]
    public void SpeedSettingScalesTheRaceAndAlwaysFirstSlowsOnlyTheAI()
    {
        // Settings 1, 2 and 3 scale the 3.5 units a second by 0.5, 1.5 and 2; setting 7 is
        // expected to fall back to 1.
        foreach ((int setting, float multiplier) in new[] { (0, 1f), (1, 0.5f), (2, 1.5f), (3, 2f), (7, 1f) })
        {
            Constants.force_selectSpeed = setting;
            Assert.Equal(3.5 * multiplier, Travel(0), 2);
        }
        Constants.force_selectSpeed = 0;
        Constants.force_alwaysFirst = true;
        Assert.Equal(3.5, Travel(0), 2);
        // AlwaysFirst leaves the manual racer at 3.5, while AI racer 1 covers only 2.4 to 2.75.
        Assert.InRange(Travel(1), 2.4, 2.75);
    }

    /// <summary>
    /// How far a racer goes along z in one second of a race far past the checkpoints.
    /// </summary>
    float Travel(int _player)
    {
        Transform racer = Race(_player, new Vector3(0, 0, 200)).transform;
        // Race has already run one frame, so 59 more make a full second.
        Scene.Run(59 / 60f);
        return racer.position.z - 200;
    }

    /// <summary>
    /// Loads a scene, starts the race, puts one racer at the position and runs a frame.
    /// </summary>
    Player Race(int _player, Vector3 _position)
    {
        Load().gameManager.StartGame();
        // GameManager.Instance belongs to the scene that was just loaded.
        return Place(GameManager.Instance.players[_player], _position);
    }

    static Player Place(Player _racer, Vector3 _position)
    {
        _racer.transform.position = _position;
        Frame();
        return _racer;
    }

    [Fact]
    public void CheckpointBoostsOnlyTheRacerThatEntersItAndTheBoostDrains()
    {
        // At x 10, z 7.4 racer 2 lies within the checkpoint near z 8 and gains a boost of 6, which
        // racer 1 does not share.
        Player racer = Race(2, new Vector3(10, 0, 7.4f));
        Assert.Equal(6, racer.addSpeed, 3);
        Assert.Equal(0, GameManager.Instance.players[1].addSpeed);
        Scene.Run(1);
        // After a second the boost has drained to about 5.
        Assert.Equal(5, racer.addSpeed, 1);
    }

    [Fact]
    public void CrashOrFallingUnderTheGroundKillsOnceAndADeadRacerIgnoresCheckpoints()
    {
        // z 44 holds something that kills on contact, so racer 1 dies on the first frame.
        Player racer = Race(1, new Vector3(0, 0, 44));
        Assert.Equal(1, deaths);
        // As a dead racer, it gains no boost from the checkpoint near z 30.
        Place(racer, new Vector3(-10, 0, 29.6f));
        Scene.Run(0.2f);
        Assert.Equal((1, 0f), (deaths, racer.addSpeed));
        // Ten units below the ground, the manual player dies; that is the second death and it ends
        // the round.
        Place(GameManager.Instance.players[0], new Vector3(0, -10, 100));
        Scene.Run(0.2f);
        Assert.Equal((2, GamePhase.ShowScore), (deaths, GameManager.gamePhase));
    }

    [Fact]
    public void TriggersIgnoreOtherPlayersSkipCrashesWhenInvincibleAndWaitForTheRace()
    {
        Player racer = Race(1, new Vector3(10, 0, 0));
        Assert.Equal(0, deaths);
        // Invincibility skips the crash at z 44 but still lets the checkpoint boost apply.
        Constants.force_invinsible = true;
        Place(racer, new Vector3(0, 0, 44));
        Assert.Equal(0, deaths);
        Place(racer, new Vector3(-10, 0, 29.6f));
        Assert.Equal(6, racer.addSpeed, 3);
        // Once the manual player's death ends the race, racer 2 entering the checkpoint near z 60
        // gains nothing.
        EventManager.OnPlayerDead(GameManager.Instance.players[0]);
        Assert.Equal(0, Place(GameManager.Instance.players[2], new Vector3(10, 0, 59.6f)).addSpeed);
    }

    [Fact]
    public void RespawnPutsTheRacerThereBoostedAndItCanDieAgain()
    {
        Player racer = Race(1, new Vector3(0, 0, 44));
        racer.Respawn(new Vector3(-10, 0, 20), Vector3.left);
        // The respawn boost is 1.2 times the checkpoint's 6, which is 7.2.
        Assert.Equal((new Vector3(-10, 0, 20), Vector3.left, 6 * 1.2f), (racer.transform.position, racer.GetDirection(), racer.addSpeed));
        Frame();
        // The respawned racer dies at z 44 again, making a second death.
        Place(racer, new Vector3(0, 0, 44));
        Assert.Equal(2, deaths);
    }

    [Fact]
    public void ScoresNamesAndCrownReadBack()
    {
        Player[] players = Load().players;
        // A destroyed racer no longer hears the events.
        Object.DestroyImmediate(players[2].gameObject);
        // Racers 0 and 1 each gain 5 points; the destroyed racer 2 stays at 0.
        EventManager.OnMainPlayerCloseOf(Vector3.zero, 5);
        Assert.Equal(new[] { 5UL, 5UL, 0UL }, players.Select(p => p.GetScore()));
        players[1].SetPlayerName("Ana");
        players[1].SetPlayerScore(3);
        Assert.Equal(("Ana", 3), (players[1].GetPlayerName(), players[1].GetPlayerScore()));
        Assert.Equal(new Vector3(-10, 2, 0), players[1].GetCrownPosition());
    }

    [Fact]
    public void GeneratorsFillTheirShapesAndClearOldPointsOnStart()
    {
        PointGenerator[] generators = Load().generators;
        Transform[] shapes = generators.Select(g => g.transform).ToArray();
        Vector3[] Circle() => Enumerable.Range(0, shapes[0].childCount).Select(i => shapes[0].GetChild(i).localPosition).ToArray();
        // Points a unit apart along the half rings: 4 on radius 1 (a step of 1 rad), 7 on radius 2.
        Assert.Equal(11, Circle().Length);
        // Each point's distance is rounded to thousandths, so float error is ignored and only
        // radii 1 and 2 pass.
        Assert.All(Circle(), p => Assert.Contains(Mathf.RoundToInt(p.magnitude * 1000), new[] { 1000, 2000 }));
        Assert.All(Circle(), p => Assert.True(p.z >= -0.001f));
        // A downward direction turns the half rings to negative z.
        generators[0].Clear();
        ((PointGeneratorCircle)generators[0]).m_Direction = new Vector2(0, -1);
        generators[0].Generate();
        Assert.All(Circle(), p => Assert.True(p.z <= 0.001f));
        // The second shape has 8 points, with the first at (−2, 0, −1).
        Assert.Equal(8, shapes[1].childCount);
        Assert.Equal(new Vector3(-2, 0, -1), shapes[1].GetChild(0).localPosition);
        Vector3 noisy = shapes[2].GetChild(0).localPosition;
        // The third shape's 8 points keep y at −0.5 but shift x by a nonzero amount of at most
        // 0.1.
        Assert.Equal((8, -0.5f), (shapes[2].childCount, noisy.y));
        Assert.True(noisy.x != -0.5f && System.Math.Abs(noisy.x + 0.5f) <= 0.1f);
        // The copy keeps the 8 points until a frame runs its start, which clears them.
        Transform copy = Object.Instantiate(shapes[2].gameObject).transform;
        Assert.Equal(8, copy.childCount);
        Frame();
        Assert.Equal(0, copy.childCount);
    }

    [Fact]
    public void LightFadesToZeroInItsLifeThenIsDestroyedUnlessKept()
    {
        Light light = Load().light;
        Light kept = Object.Instantiate(light.gameObject).GetComponent<Light>();
        kept.GetComponent<PolygonLightFade>().killAfterLife = false;
        Scene.Run(2.5f);
        // At 2.5 s the intensity is about 1; by 5.1 s the light is destroyed, and Unity's bool
        // conversion of a destroyed object is false.
        Assert.Equal(1, light.intensity, 1);
        Scene.Run(2.6f);
        Assert.False(light);
        // The copy with killAfterLife off survives, with its intensity faded to 0 or below.
        Assert.True(kept && kept.intensity <= 0);
    }

    [Fact]
    public void LoopingEffectIsReplacedEveryLoopTimeOneCopyAtATime()
    {
        Load();
        GameObject[] Effects() => Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Effect(Clone)").ToArray();
        GameObject first = Assert.Single(Effects());
        // The effect is spawned at (0, 5, 30).
        Assert.Equal(new Vector3(0, 5, 30), first.transform.position);
        Scene.Run(2.05f);
        // After 2.05 s a new copy has replaced the first, and only one copy exists.
        Assert.NotSame(first, Assert.Single(Effects()));
    }

    [Fact]
    public void JsonArraysAreReadIntoObjectsAndWrittenBack()
    {
        const string json = "[{\"color1\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1}}]";
        PlayerColors[] colors = JsonHelper.getJsonArray<PlayerColors>(json);
        Assert.Equal(Color.red, colors.Single().color1);
        // arrayToJson wraps the objects under an "array" key.
        Assert.StartsWith("{\"array\":[{\"color1\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1}", JsonHelper.arrayToJson(colors));
    }
}

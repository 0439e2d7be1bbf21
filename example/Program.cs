/*
 * Reads one command per line from standard input, checks its name and numbers against the arity
 * table, and applies it to the scene that Scene.Load builds. Every accepted command except wait is
 * followed by exactly one 1/60-second frame, so its effect is processed before Print writes the
 * phase, menu texts, racers, point counts, light and effect count. An unknown or malformed command
 * prints a message and runs no frame and no Print.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Does Unity's part: loads the scene, passes the typed clicks and drags on, runs frames and prints
// the screen after each command.
var arity = new Dictionary<string, int> { ["tab"] = 1, ["buy"] = 0, ["play"] = 0, ["retry"] = 0, ["press"] = 2, ["move"] = 2, ["release"] = 0, ["wait"] = 1 };
// InputManager divides the drag by this height, so a press at 500 500 moved to 600 500 steers with
// x 0.1.
Screen.height = 1000;
Scene scene = Scene.Load();
Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    // A word that does not parse becomes NaN, so the check below rejects it together with wrong
    // counts.
    float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
    if (!arity.TryGetValue(words[0], out int wanted))
    {
        Console.WriteLine($"unknown command '{words[0]}': try {string.Join(", ", arity.Keys)}");
        continue;
    }
    // The count test runs first and short-circuits, so numbers[0] is read for tab only when
    // exactly one number was given.
    if (numbers.Length != wanted || numbers.Any(float.IsNaN) || words[0] == "tab" && (numbers[0] < 0 || numbers[0] > 3))
    {
        Console.WriteLine($"'{line}': {words[0]} takes {wanted} number(s){(words[0] == "tab" ? ", a tab from 0 to 3" : "")}");
        continue;
    }
    switch (words[0])
    {
        case "tab":
            // The cast drops the fraction: tab 2.9 selects tab 2. Tab 3 is the Options tab in
            // Scene's list.
            scene.menu.SelectMenu((int)numbers[0]);
            break;
        case "buy":
            // Buying is refused here while the buy button object is inactive.
            if (scene.menu.buyButtonActive.activeSelf)
            {
                scene.menu.BuyIncrementalLevel();
            }
            else
            {
                Console.WriteLine("the buy button is inactive");
            }
            break;
        case "play":
            scene.gameManager.StartGame();
            break;
        case "retry":
            scene.gameManager.Initialize();
            break;
        case "release":
            Input.mouseHeld = false;
            break;
        case "wait":
            // The seconds are turned into 60 frames a second, so wait 0.5 runs 30 frames and wait
            // 0 runs none.
            Scene.Run(numbers[0]);
            break;
        case "press":
            Input.mouseHeld = true;
            // Press also sets the position, so the frame that first sees the button held reads
            // this point as the press position.
            goto case "move";
        case "move":
            Input.mousePosition = new Vector3(numbers[0], numbers[1], 0);
            break;
    }
    if (words[0] != "wait")
    {
        // The single frame lets new components wake and Update react before the screen is printed.
        Scene.Run(1 / 60f);
    }
    Print();
}

void Print()
{
    IncrementalManager menu = scene.menu;
    RectTransform panel = menu.incrementalPanel.GetComponent<RectTransform>();
    string On(GameObject _gameObject) => _gameObject.activeSelf ? "on" : "off";
    Console.WriteLine($"phase {GameManager.gamePhase}");
    Console.WriteLine($"menu: money {menu.text_actualMoney.text} | {menu.text_incrementalLvl.text} {menu.text_incrementalTitle.text} | {menu.text_incrementalDescription.text} | {menu.text_incrementalPercent.text} | next price {menu.nextIncrementalPrice[0].text} | buy button {(menu.buyButtonActive.activeSelf ? "active" : "inactive")}");
    Console.WriteLine($"tutorial {On(menu.tutorial)} | touch hint {On(scene.gameManager.touchUI)} | options {On(menu.optionPanel)} | panel height {panel.sizeDelta.y:F1} at y {panel.anchoredPosition.y:F1}");
    foreach (Player player in scene.players)
    {
        Console.WriteLine($"{player.playerControl} player at {player.transform.position} addSpeed {player.addSpeed:F2} score {player.GetScore()}");
    }
    Console.WriteLine($"points: circle {scene.generators[0].transform.childCount}, rectangle {scene.generators[1].transform.childCount}, box {scene.generators[2].transform.childCount}");
    // A destroyed light converts to false, which switches this line to "light gone".
    Console.WriteLine(scene.light ? $"light intensity {scene.light.intensity:F2}" : "light gone");
    // Instantiate names copies of the loop's Effect object Effect(Clone); only copies that are
    // active in the hierarchy are counted.
    Console.WriteLine($"effects {UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name == "Effect(Clone)")}");
    Console.WriteLine();
}

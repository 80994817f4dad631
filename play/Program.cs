/*
 * Each line reads "time command arguments", and # starts a comment; lines with fewer than two
 * words are skipped. Frames run until the clock reaches the line's time, then the command sets
 * input or spawns a prefab. After the last line no further frames run and the outcome is printed.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// Does the host's part: builds the boss level, then runs its frames on the input script named on
// the command line, or on standard input.
string[] lines = args.Length > 0 ? File.ReadAllLines(args[0]) : Console.In.ReadToEnd().Split('\n');
Level.Build();
foreach (string line in lines)
{
    string[] word = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    if (word.Length < 2) continue;
    while (Time.realtimeSinceStartup < Number(0)) Engine.Step();
    switch (word[1])
    {
        case "move":
            Input.axes["Horizontal"] = Number(2);
            Input.axes["Vertical"] = Number(3);
            break;
        case "aim":
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(2), Number(3)));
            break;
        case "fire":
            Input.leftButton = word[2] == "on";
            break;
        case "key":
            // keysDown is cleared after each frame, so a key counts as pressed for one frame only.
            Input.keysDown.Add(Enum.Parse<KeyCode>(word[2]));
            break;
        case "spawn":
            UnityEngine.Object.Instantiate(Level.prefabs[word[2]], new Vector3(Number(3), Number(4)), Quaternion.identity);
            break;
    }

    float Number(int i) => float.Parse(word[i], CultureInfo.InvariantCulture);
}

var hp = GameObject.Find("BossHealthBar").GetComponent<BossHP>();
var game = GameObject.Find("GameManagement").GetComponent<GameManagement>();
Console.WriteLine($"boss HP {hp.currentHP}, enemies killed {game.enemiesKilled}, coins {PlayerPrefs.GetInt("Coins")}, " +
    $"ship {(GameObject.Find("Player") ? "alive" : "dead")}, victory {(game.gameOverVictory ? "yes" : "no")}");

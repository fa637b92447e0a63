// The host's part, not the game's: what the Unity player would do. It builds the scenes, loads one,
// feeds the button from standard input, steps the frames and shows the screen as text.
//   Host battle          the Battle scene alone, from MockBattleInstantiator
//   Host dungeon [seed]  a generated dungeon level, then a battle from the overworld and back
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public const float idleSeconds = 10f;

    public static int Main(string[] args)
    {
        string mode = args.Length > 0 ? args[0] : "";
        if (mode != "battle" && mode != "dungeon")
        {
            Console.Error.WriteLine("usage: Host battle | Host dungeon [seed]   (the button script on standard input)");
            return 2;
        }
        InputScript input = new InputScript(Console.In.ReadToEnd());
        if (mode == "battle")
        {
            BattleScene.Register();
            SceneManager.LoadScene("Battle");
            Console.WriteLine(Run(input));
            PrintScreen();
        }
        else
        {
            DungeonScene.Register(args.Length > 1 ? int.Parse(args[1]) : -1);
            SceneManager.LoadScene(DungeonScene.name);
            Engine.Step();
            Console.Write(DungeonScene.LevelText());
            DungeonScene.StartEncounter();
            Console.WriteLine(Run(input));
            PrintScreen();
            DungeonScene.PrintOverworld();
        }
        return 0;
    }

    // Steps frames until the game quits, asks for the button past the input's end, or idles
    public static string Run(InputScript input)
    {
        bool quit = false;
        Application.quitting = () => quit = true;
        float idle = 0f;
        while (true)
        {
            int asked = input.asked;
            Engine.Step();
            if (quit)
            {
                return "The game quit.";
            }
            if (input.ranOut)
            {
                return "The game asks for the button, but the input has run out.";
            }
            idle = input.asked == asked ? idle + Engine.frameTime : 0f;
            if (idle >= idleSeconds)
            {
                return "The game has idled for " + idleSeconds + " seconds.";
            }
        }
    }

    public static void PrintScreen()
    {
        Console.WriteLine("--- screen ---");
        Canvas canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
        if (canvas != null)
        {
            foreach (Transform child in canvas.transform)
            {
                FighterStatsDisplay stats = child.GetComponent<FighterStatsDisplay>();
                if (stats != null && stats.fighter != null)
                {
                    Console.WriteLine(stats.fighter.name + "  HP " + stats.healthLabel.text + "  MP " + stats.manaLabel.text);
                }
            }
        }
        string scenes = "";
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            scenes += (i > 0 ? ", " : "") + SceneManager.GetSceneAt(i).name;
        }
        Console.WriteLine("Loaded scenes: " + scenes);
    }
}

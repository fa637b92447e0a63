using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scenes as the host builds them, on a fresh engine, with the console recorded
public static class Play
{
    public static StringWriter output;

    public static void Battle()
    {
        Fresh();
        BattleScene.Register();
        SceneManager.LoadScene("Battle");
    }

    public static void Dungeon(int seed, Action<GenerationTemplateData> change = null)
    {
        Fresh();
        DungeonScene.Register(seed);
        if (change != null)
        {
            change(DungeonScene.template);
        }
        SceneManager.LoadScene(DungeonScene.name);
    }

    private static void Fresh()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        EnemyBalancer.players = null;
        output = new StringWriter();
        Console.SetOut(output);
    }

    public static string Run(string script)
    {
        return Program.Run(new InputScript(script));
    }

    // Steps until the output holds the text
    public static void Until(string text)
    {
        for (int frame = 0; !output.ToString().Contains(text); frame++)
        {
            Assert.True(frame < 400, "never saw: " + text);
            Engine.Step();
        }
    }

    public static Fighter Fighter(string name)
    {
        foreach (Transform child in UnityEngine.Object.FindObjectOfType<BattleSystem>().transform)
        {
            if (child.gameObject.name == name)
            {
                return child.GetComponent<Fighter>();
            }
        }
        return null;
    }

    // The casters of each "X used Y on Z" line, in order
    public static List<string> Casters()
    {
        return Regex.Matches(output.ToString(), @"^(\w+) used", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
    }

    public static Entity Make(string name, int hp, int mp, int speed, params int[] skills)
    {
        Skill[] all = BattleScene.monsters[0].skills.ToArray();
        return new Entity(BattleScene.MakeEntity(name, hp, mp, 4, 0, 1, speed, skills.Select(i => all[i]).ToArray()));
    }
}

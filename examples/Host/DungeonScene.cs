// The host's part, not the game's: the overworld scene and its assets as the editor would have held them, made in code,
// and the encounter that would open a battle from the overworld (that code is not in this project).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the overworld assets and scene in code, and drives an encounter and a text dump of the
/// level for Program.
/// </summary>
public static class DungeonScene
{
    /// <summary>
    /// Program loads the scene by this name.
    /// </summary>
    public const string name = "Dungeon";

    public static GenerationTemplateData template;
    public static Player player;

    public static void Register(int seed)
    {
        // This must come first. BattleScene.monsters is read below, and BattleScene.heroes is read
        // when the scene loads. GameOver and Title load as empty scenes.
        BattleScene.Register();
        Engine.RegisterScene("GameOver", () => { });
        Engine.RegisterScene("Title", () => { });

        Tile tilePrefab = BattleScene.Add<Tile>("Tile", null);
        tilePrefab.gameObject.AddComponent<SpriteRenderer>();
        tilePrefab.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // 32 sub-tiles cover the variations 0 to 31 that StitchedTileManager.GetTile packs in five
        // bits each.
        Sprite[] tileset = new Sprite[32];
        for (int i = 0; i < tileset.Length; i++)
        {
            tileset[i] = BattleScene.Blank("Sub-tile " + i);
        }
        ItemData key = MakeItem<ItemData>("Key");
        UnlockableItem door = MakeItem<UnlockableItem>("Door");
        door.keyToUnlock = key;
        CustomRoomData room = ScriptableObject.CreateInstance<CustomRoomData>();
        // A 7 by 5 room. CustomRoomData turns '#' into room wall, 'H' into hardened wall and '.'
        // into floor, so the middle cell is a hardened wall inside the room.
        room.layout = new string[] { "#######", "#.....#", "#..H..#", "#.....#", "#######" };
        template = ScriptableObject.CreateInstance<GenerationTemplateData>();
        // Program passes -1 when no seed is given, the same as this field's default.
        template.seed = seed;
        template.tileset = tileset;
        template.customRooms = new CustomRoomData[] { room };
        template.enemies = new ItemData[] { MakeItem<ItemData>("Monster") };
        template.doorData = door;
        template.doorKeyData = key;
        ItemData spawn = MakeItem<ItemData>("Spawn");
        ItemData exit = MakeItem<ItemData>("Exit");
        // The four enemies for EnemyBalancer all copy the Goblin's skills. MakeEntity puts them in
        // a new list, so the enemies do not share the Goblin's list object.
        EntityData strong = BattleScene.MakeEntity("Brute", 20, 4, 6, 2, 1, 3, BattleScene.monsters[0].skills.ToArray());
        EntityData magic = BattleScene.MakeEntity("Witch", 12, 10, 2, 1, 6, 4, BattleScene.monsters[0].skills.ToArray());
        EntityData quick = BattleScene.MakeEntity("Imp", 10, 4, 4, 1, 2, 8, BattleScene.monsters[0].skills.ToArray());
        EntityData boss = BattleScene.MakeEntity("Dragon", 60, 20, 9, 5, 8, 5, BattleScene.monsters[0].skills.ToArray());

        // In Unity, Start runs only after this builder returns. So OverworldManager.Start finds
        // the template, generator and balancer assigned here, though its Awake has already set
        // instance.
        Engine.RegisterScene(name, () =>
        {
            GameObject root = new GameObject("Overworld");
            OverworldManager manager = BattleScene.Add<OverworldManager>("Dungeon", root.transform);
            manager.generationTemplate = template;
            manager.levelGenerator = manager.gameObject.AddComponent<DungeonLevelGenerator>();
            manager.levelGenerator.tilePrefab = tilePrefab.gameObject;
            manager.levelGenerator.spawnPointData = spawn;
            manager.levelGenerator.exitPointData = exit;
            manager.gameObject.AddComponent<StitchedTileManager>();
            manager.enemyBalancer = manager.gameObject.AddComponent<EnemyBalancer>();
            manager.enemyBalancer.strongEnemy = strong;
            manager.enemyBalancer.magicEnemy = magic;
            manager.enemyBalancer.quickEnemy = quick;
            manager.enemyBalancer.bossEnemy = boss;

            // Each hero becomes a new Entity with full HP and MP. Battle damage changes these
            // copies, not the shared EntityData.
            player = BattleScene.Add<Player>("Player", root.transform);
            player.gameObject.tag = "Player";
            player.gameObject.AddComponent<MovingObject>();
            player.entities = BattleScene.heroes.ConvertAll(data => new Entity(data));
            Camera camera = BattleScene.Add<Camera>("Overworld Camera", root.transform);
            camera.gameObject.tag = "MainCamera";
            // Copies of managers that survive from an earlier load destroy these new ones in their
            // Awake.
            BattleScene.AddManagers();
        });
    }

    /// <summary>
    /// The prefab is a root object with only a SpriteRenderer, named after the item.
    /// OverworldManager.SpawnItem instantiates it.
    /// </summary>
    private static T MakeItem<T>(string itemName) where T : ItemData
    {
        T item = ScriptableObject.CreateInstance<T>();
        item.name = itemName;
        item.prefab = BattleScene.Add<SpriteRenderer>(itemName, null).gameObject;
        return item;
    }

    // As the overworld's encounter would: the party against entities made from the balancer's enemies
    public static void StartEncounter()
    {
        // Needs a loaded Dungeon scene, so that instance and player are set; Program steps one
        // frame before calling this. The battle pits the party against new entities made from the
        // strong and quick enemies only.
        OverworldManager manager = OverworldManager.instance;
        EnemyBalancer balancer = manager.enemyBalancer;
        player.GetComponent<MovingObject>().isMoving = true;
        List<Entity> enemies = new List<Entity> { new Entity(balancer.strongEnemy), new Entity(balancer.quickEnemy) };
        manager.StartCoroutine(BattleSystem.OpenBattleScene(player.entities, enemies));
    }

    // A character per tile, top row first: # wall, . floor, and the first letter of an item spawned on it
    public static string LevelText()
    {
        // The generator's first child is taken as the level. The first pass sizes the grid from
        // the largest x and y plus one, so a level whose tiles reach x 39 gets 40 columns. Cells
        // with no tile keep the char '\0'.
        Transform level = OverworldManager.instance.levelGenerator.transform.GetChild(0);
        int columns = 0, rows = 0;
        foreach (Transform child in level)
        {
            Tile tile = child.GetComponent<Tile>();
            columns = Math.Max(columns, tile.x + 1);
            rows = Math.Max(rows, tile.y + 1);
        }
        char[,] text = new char[columns, rows];
        foreach (Transform child in level)
        {
            Tile tile = child.GetComponent<Tile>();
            bool floor = tile.gameObject.tag != "Wall";
            // A floor tile holding an item shows the item's first letter, so a tile holding Spawn
            // shows S. Wall-tagged tiles, and floors without an item, show TileInfo's '#' or '.'.
            text[tile.x, tile.y] = floor && tile.tileInfo.content != null ? tile.tileInfo.content.name[0] : tile.tileInfo.ToString()[0];
        }
        string output = "";
        // Row y 0 is printed last, so the text reads with the top of the level first.
        for (int y = rows - 1; y >= 0; y--)
        {
            for (int x = 0; x < columns; x++)
            {
                output += text[x, y];
            }
            output += "\n";
        }
        return output;
    }

    public static void PrintOverworld()
    {
        // Without this check, calling before the scene has loaded would fail on the null instance.
        if (OverworldManager.instance == null)
        {
            return;
        }
        Console.WriteLine("Overworld active: " + OverworldManager.instance.transform.parent.gameObject.activeSelf);
        Console.WriteLine("Player isMoving: " + player.GetComponent<MovingObject>().isMoving);
        Console.Write(LevelText());
    }
}

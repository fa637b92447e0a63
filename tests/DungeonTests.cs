using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DungeonTests
{
    private static DungeonLevelGenerator Generator
    {
        get { return OverworldManager.instance.levelGenerator; }
    }

    private static IEnumerable<AStar.Position> Tiles()
    {
        for (int x = 0; Generator.getTileAt(x, 0, null) != null; x++)
        {
            for (int y = 0; Generator.getTileAt(x, y, null) != null; y++)
            {
                yield return new AStar.Position(x, y);
            }
        }
    }

    private static List<AStar.Position> Holding(ItemData item)
    {
        return Tiles().Where(p => Generator.getTileAt(p.x, p.y, null).content == item).ToList();
    }

    [Fact]
    public void TheSameSeedGivesTheSameLevelWithSpawnAndExitOnRoomFloor()
    {
        Play.Dungeon(3);
        Engine.Step();
        string level = DungeonScene.LevelText();
        foreach (AStar.Position point in new[] { Generator.spawnPoint, Generator.exitPoint })
        {
            Assert.Equal(TileInfo.Type.RoomFloor, Generator.getTileAt(point.x, point.y, null).type);
        }
        Assert.Equal(Generator.spawnPointData, Generator.getTileAt(Generator.spawnPoint.x, Generator.spawnPoint.y, null).content);
        Assert.Equal(Generator.exitPointData, Generator.getTileAt(Generator.exitPoint.x, Generator.exitPoint.y, null).content);

        Play.Dungeon(3);
        Engine.Step();
        Assert.Equal(level, DungeonScene.LevelText());
    }

    // seed 238 places two doors, and its second key first falls on the first key
    [Theory]
    [InlineData(5)]
    [InlineData(238)]
    public void EveryPathFromSpawnToExitIsCutByADoorWhoseKeyTheSpawnReaches(int seed)
    {
        Play.Dungeon(seed);
        Engine.Step();
        AStar.Position spawn = Generator.spawnPoint;
        Assert.Empty(Generator.getAStar().getPath(spawn, Generator.exitPoint));
        Assert.NotEmpty(Generator.getAStar(t => t.isWall()).getPath(spawn, Generator.exitPoint));
        Assert.NotEmpty(Holding(DungeonScene.template.doorData));
        List<AStar.Position> keys = Holding(DungeonScene.template.doorKeyData);
        Assert.Equal(Holding(DungeonScene.template.doorData).Count, keys.Count);
        Assert.All(keys, key => Assert.NotEmpty(Generator.getAStar().getPath(spawn, key)));
    }

    [Fact]
    public void ABossLevelHasNoExitAndNoDoor()
    {
        Play.Dungeon(5);
        OverworldManager.instance.isBossLevel = true;
        Engine.Step();
        Assert.Single(Holding(Generator.spawnPointData));
        Assert.Empty(Holding(Generator.exitPointData));
        Assert.Empty(Holding(DungeonScene.template.doorData));
    }

    [Fact]
    public async Task TheSpawnStillFindsAPlaceWhenItsRoomHasNoFreeFloor()
    {
        // the one-tile room is the only one that takes the spawn, and a monster stands on every corridor tile
        Play.Dungeon(1, template =>
        {
            CustomRoomData tiny = ScriptableObject.CreateInstance<CustomRoomData>();
            tiny.layout = new string[] { "HH", "H.", "HH" };
            template.customRooms[0].allowSpawnAndExit = false;
            template.customRooms[0].limitPerLevel = 100;
            template.customRooms = new CustomRoomData[] { tiny, template.customRooms[0] };
            template.randomRoomProbability = -1f;
            template.customRoomProbability = 1f;
            template.spawnProbability = 1f;
        });
        OverworldManager.instance.isBossLevel = true;
        Task generation = Task.Run(() => Engine.Step());
        Assert.Same(generation, await Task.WhenAny(generation, Task.Delay(5000)));
        Assert.Single(Holding(Generator.spawnPointData));
    }

    [Fact]
    public void AfterFiveFailedTriesItSaysSoAndLoadsTitle()
    {
        Play.Dungeon(5, template =>
        {
            template.customRooms = new CustomRoomData[0];
            template.randomRoomProbability = -1f;
        });
        Engine.Step();
        Assert.Contains("Could not generate a level with those constraints", Play.output.ToString());
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.Equal("Title", SceneManager.GetSceneAt(0).name);
    }

    [Fact]
    public void PlaceRandomItemsPutsItemsOnFreeTilesOfTheFloorTypeAsked()
    {
        Play.Dungeon(5);
        Engine.Step();
        ItemData chest = ScriptableObject.CreateInstance<ItemData>();
        Generator.placeRandomItems(TileInfo.Type.CorridorFloor, chest, 3);
        List<AStar.Position> chests = Holding(chest);
        Assert.Equal(3, chests.Count);
        Assert.All(chests, p => Assert.Equal(TileInfo.Type.CorridorFloor, Generator.getTileAt(p.x, p.y, null).type));
    }

    [Fact]
    public void TheLevelIsInstantiatedATilePerCellWithSolidWallsAndItemsOnFloors()
    {
        Play.Dungeon(5);
        Engine.Step();
        Transform level = Generator.transform.Cast<Transform>().Single(t => t.gameObject.name == "Level container");
        List<Tile> tiles = level.Cast<Transform>().Select(t => t.GetComponent<Tile>()).ToList();
        Assert.Equal(Tiles().Count(), tiles.Count);
        int items = 0;
        foreach (Tile tile in tiles)
        {
            TileInfo info = Generator.getTileAt(tile.x, tile.y, null);
            Assert.Same(info, tile.tileInfo);
            Assert.Equal(new Vector3(tile.x, tile.y, 0f), tile.transform.position);
            Assert.Equal(info.isWall(), tile.gameObject.tag == "Wall");
            Assert.Equal(info.isWall(), !tile.GetComponent<BoxCollider2D>().isTrigger);
            Assert.Equal(32, tile.GetComponent<SpriteRenderer>().sprite.texture.width);
            items += info.content != null && !info.isWall() ? 1 : 0;
        }
        Assert.Equal(items, OverworldManager.instance.transform.Cast<Transform>().Count(t => t.gameObject.name.EndsWith("(Clone)")));
        // one stitched sprite for each combination of sub-tiles
        Assert.Equal(tiles.Select(t => t.GetComponent<SpriteRenderer>().sprite).Distinct().Count(), tiles.Select(t => t.GetComponent<SpriteRenderer>().sprite.name).Distinct().Count());

        Generator.Clear();
        Assert.True(level == null);
        Assert.True(tiles[0] == null);
    }

    [Fact]
    public void AStarGoesAroundWallsNotThroughALockedDoorAndIsEmptyWithoutAWay()
    {
        UnlockableItem door = ScriptableObject.CreateInstance<UnlockableItem>();
        door.keyToUnlock = ScriptableObject.CreateInstance<ItemData>();
        string[] rows = { "...", ".#.", "..." };
        TileInfo[,] tiles = new TileInfo[3, 3];
        for (int x = 0; x < 3; x++)
        {
            for (int y = 0; y < 3; y++)
            {
                tiles[x, y] = new TileInfo(rows[y][x] == '#' ? TileInfo.Type.RoomWall : TileInfo.Type.RoomFloor, 0);
            }
        }
        AStar.Position from = new AStar.Position(1, 0);
        AStar.Position to = new AStar.Position(1, 2);
        IList<AStar.Position> path = new AStar(tiles, 3, 3).getPath(from, to);
        Assert.Equal(5, path.Count);
        Assert.DoesNotContain(path, p => p.x == 1 && p.y == 1);

        tiles[0, 1].content = door;
        Assert.DoesNotContain(new AStar(tiles, 3, 3).getPath(from, to), p => p.x == 0);
        tiles[2, 1].content = door;
        Assert.Empty(new AStar(tiles, 3, 3).getPath(from, to));
    }

    [Fact]
    public void EnemyBonusesFollowThePartyAveragesAndReachTheBattle()
    {
        Play.Dungeon(5);
        Engine.Step();
        // Knight 30 10 6 3 2 5 and Mage 20 20 2 1 7 7: averages 25 15 4 2 4 6
        EnemyBalancer balancer = OverworldManager.instance.enemyBalancer;
        Assert.Equal(new[] { 5, 11, 0, 0, 0, 0 }, balancer.strongEnemy.balanceBonus);
        Assert.Equal(new[] { 0, 20, 0, 2, 2, 0 }, balancer.magicEnemy.balanceBonus);
        Assert.Equal(new[] { 2, 11, 0, 0, 2, 4 }, balancer.quickEnemy.balanceBonus);
        Assert.Equal(new[] { 0, 0, 0, 3, 0, 4 }, balancer.bossEnemy.balanceBonus);
        // a second balancing adds 2 more defense to the magic enemy and keeps the rest
        balancer.RebalanceEnemies();
        Assert.Equal(new[] { 0, 20, 0, 4, 2, 0 }, balancer.magicEnemy.balanceBonus);

        DungeonScene.StartEncounter();
        Engine.Step();
        Assert.Equal(25, Play.Fighter("Brute").entity.maxHp);
        Assert.Equal(12, Play.Fighter("Imp").entity.speed);

        EnemyBalancer.players = null;
        DungeonScene.player.gameObject.SetActive(false);
        balancer.RebalanceEnemies();
        Assert.EndsWith("No players could be found to balance against", Play.output.ToString().Trim());
        Assert.Equal(new[] { 5, 11, 0, 0, 0, 0 }, balancer.strongEnemy.balanceBonus);
    }

    [Fact]
    public void ABattleFromTheOverworldHidesItThenBringsItBackOnVictory()
    {
        Play.Dungeon(7);
        Engine.Step();
        DungeonScene.StartEncounter();
        Engine.Step();
        GameObject overworld = OverworldManager.instance.transform.parent.gameObject;
        Assert.False(overworld.activeSelf);
        Assert.Equal(2, SceneManager.sceneCount);

        Play.Run(string.Concat(Enumerable.Repeat("x x.x. x  x xx.. x ", 20)));
        string output = Play.output.ToString();
        Assert.True(output.IndexOf("[sound] victory") < output.IndexOf("[music] dungeon theme"));
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.True(overworld.activeSelf);
        Assert.False(DungeonScene.player.GetComponent<MovingObject>().isMoving);
    }

    [Fact]
    public void ADefeatFromTheOverworldLoadsGameOver()
    {
        Play.Dungeon(7);
        Engine.Step();
        DungeonScene.player.entities.ForEach(e => e.hp = 1);
        DungeonScene.StartEncounter();
        Play.Run("x .... x ....");
        Assert.Equal("GameOver", SceneManager.GetSceneAt(0).name);
        Assert.Equal(1, SceneManager.sceneCount);
    }
}

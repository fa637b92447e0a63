/*
 * Builds a dungeon level as a grid of TileInfo and then turns that grid into tile GameObjects.
 * generateLevel pads the requested area with a border and splits it into a tree of LevelPart
 * rectangles. It fills some leaves with custom or random rooms, carves A* corridors until every
 * floor region is linked, and places spawn, exit, doors and keys. instantiateLevel must come after
 * generateLevel: it expands the grid into a 2×2 sub-tile grid, replaces each sub-tile with a
 * sprite variation chosen from its 5×5 neighbourhood, and spawns one prefab per tile. levelTiles
 * and tilesByType are kept in step only through SetTile, and Clear drops all of this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class DungeonLevelGenerator : MonoBehaviour {
    /////////// Config
    private int rowNumber = 20;
    private int columnNumber = 20;
    /// <summary>
    /// A value of -1 means no fixed seed; any other value seeds UnityEngine.Random so the same
    /// template gives the same level.
    /// </summary>
    public int seed = -1;
    public Sprite[] tileset;
    public ItemData[] itemsDatabase;
    // Tunable parameters
    private int cutoutDepthThreshold = 5;
    private float customRoomProbability = 0.8f;
    private float randomRoomProbability = 0.5f;
    private float spawnProbability = 0.05f;
    public CustomRoomData[] customRooms;
    public ItemData[] enemies;
    public GameObject tilePrefab;

    public ItemData doorData;
    public ItemData doorKeyData;

    // Hidden state
    private GameObject levelContainer;
    /// <summary>
    /// Indexed [column, row], i.e. [x, y], with y growing upward; every generation step reads and
    /// writes this grid.
    /// </summary>
    private TileInfo[,] levelTiles;
    /// <summary>
    /// Twice the resolution of levelTiles on each axis; first holds 0/1 wall flags, then sprite
    /// variation numbers after applyTileSet.
    /// </summary>
    private int[,] subTiles;
    /// <summary>
    /// Holds one list per TileInfo.Type, listing the TileInfo objects currently stored in
    /// levelTiles; SetTile keeps it in step and placeRandomItems draws from it.
    /// </summary>
    private IDictionary<TileInfo.Type, IList<TileInfo>> tilesByType = null;

    [HideInInspector]
    public AStar.Position spawnPoint;
    public ItemData spawnPointData;
    [HideInInspector]
    public AStar.Position exitPoint;
    public ItemData exitPointData;

    ///////////// MAIN  START
    void Start() {
        // The same seed rule is applied again in loadGenerationTemplate, which runs on every
        // generateLevel call.
        if (seed != -1) {
            UnityEngine.Random.InitState(seed);
        }
    }

    void Update () {

	}
    ///////////// MAIN  END

    /////////// Public functions

    public void loadGenerationTemplate(GenerationTemplateData gTD) {
        // Copies every tunable from the template; this runs again on each retry, so a fixed seed
        // reproduces the same random sequence on every attempt.
        seed = gTD.seed;
        if (seed != -1) {
            UnityEngine.Random.InitState(seed);
        }
        else {
            // Without a fixed seed the seed comes from elapsed time, 339 times the seconds: at 2.0
            // s it is 678.
            UnityEngine.Random.InitState((int)(Time.realtimeSinceStartup * 345 - Time.realtimeSinceStartup * 6f));
        }
        tileset = gTD.tileset;
        customRooms = gTD.customRooms;
        enemies = gTD.enemies;
        doorData = gTD.doorData;
        doorKeyData = gTD.doorKeyData;

        cutoutDepthThreshold = gTD.cutoutDepthThreshold;
        // splitProbability is static, so this value is shared by every LevelPart and read by the
        // split rule in generateLevel.
        DungeonLevelGenerator.LevelPart.splitProbability = gTD.splitProbability;
        customRoomProbability = gTD.customRoomProbability;
        randomRoomProbability = gTD.randomRoomProbability;
        spawnProbability = gTD.spawnProbability;

        // Resets per-level usage counters so that limitPerLevel in generateCustomRoom counts only
        // rooms of the level being built.
        foreach (CustomRoomData cR in customRooms)
            cR.currentlyInLevel = 0;
    }

    public void generateLevel(GenerationTemplateData gTD, int tries = 0) {
        // tries starts at 0 and each retry passes ++tries, so at most six attempts (0 to 5) run
        // before the Title scene is loaded.
        if (tries > 5) {
            Debug.Log("Could not generate a level with those constraints");
            SceneManager.LoadScene("Title");
            return;
        }

        loadGenerationTemplate(gTD);
        int width = gTD.width;
        int height = gTD.height;

        // The 5-tile border stays corridor wall around the usable area; with width 40 and height
        // 30 the grid is 50 columns by 40 rows and the root part starts at (5,5).
        int borderSize = 5;
        rowNumber = height + 2*borderSize;
        columnNumber = width + 2*borderSize;
        levelTiles = new TileInfo[columnNumber, rowNumber];
        tilesByType = new Dictionary<TileInfo.Type, IList<TileInfo>>();
        // Every type needs an empty list before the first SetTile, because SetTile indexes
        // tilesByType by type without checking.
        foreach (TileInfo.Type value in Enum.GetValues(typeof(TileInfo.Type))) {
            tilesByType[value] = new List<TileInfo>();
        }
        // start with everyone being a corridor wall (background)
        for (int i = 0; i < columnNumber; ++i) {
            for (int j = 0; j < rowNumber; ++j) {
                // levelTiles starts full of nulls, so SetTile has no old tile to remove here and
                // the content defaults to null.
                SetTile(i, j, TileInfo.Type.CorridorWall);
            }
        }
        // do the BSP split
        LevelPart rootNode = new LevelPart(borderSize, borderSize, width, height, 0);
        // Parts at depth up to cutoutDepthThreshold are always split (size permitting), deeper
        // ones only with splitProbability. Range(0,100)/100f gives 0.00 to 0.99.
        rootNode.RecursiveSplit((b) => {
            if(b.depth <= cutoutDepthThreshold || UnityEngine.Random.Range(0, 100) / 100f < LevelPart.splitProbability)
                b.SplitIntoTwo();
        });
        // select the rooms
        IList<LevelPart> rooms = new List<LevelPart>();
        // Only leaves of the split tree can receive a room. Each leaf gets a custom room, a random
        // room, or stays corridor wall.
        rootNode.VisitAfter((n) => {
            if(n.children.Count == 0) {
                LevelPart customRoom = generateCustomRoom(n);
                // With customRoomProbability 0.8 the draw passes for 81 of the 100 values. A leaf
                // where no custom room fits, or where the draw fails, falls back to the
                // random-room draw.
                if (customRoom != null && UnityEngine.Random.Range(0, 100)/100f <= customRoomProbability) {
                    // The counter is raised only when the custom room is really used, so
                    // limitPerLevel caps accepted rooms, not candidates.
                    customRoom.room.currentlyInLevel++;
                    rooms.Add(customRoom);
                }
                else if (UnityEngine.Random.Range(0, 100)/100f <= randomRoomProbability)
                    rooms.Add(generateRandomRoom(n));
            }
        });
        // paint the rooms, ensure connectivity, place door
        if(rooms.Count > 1) {
            foreach(LevelPart room in rooms) {
                paintLevelPartAsRoom(room);
            }
            // Rooms are painted first so that the connectivity pass sees their floors and can join
            // them with corridors.
            ensureConnectivity();
            if (!placeSpawnAndExitPoints(rooms)) {
                generateLevel(gTD, ++tries);
            }
            // Boss levels get no exit (see placeSpawnAndExitPoints), so no door and key are placed
            // between spawn and exit.
            if (!OverworldManager.instance.isBossLevel) {
                placeDoorAndKey(spawnPoint, exitPoint);
            }
        }
        else {
            generateLevel(gTD, ++tries);
        }
    }
    // create the tile GameObjects to make a level from the one generated
    public void instantiateLevel(bool debugTreeStruct=false) {
        levelContainer = new GameObject("Level container");
        levelContainer.transform.parent = transform;
        // Tiles are placed at world positions and then parented with SetParent, which keeps world
        // positions, so this container offset does not move them.
        levelContainer.transform.position = new Vector3(columnNumber*Constant.tileWidth, rowNumber*Constant.tileHeight, 0);
        // applyTileSet must run before getSpriteForTile: it turns the sub-tile wall flags into the
        // variation numbers handed to StitchedTileManager.
        applyTileSet();
        StitchedTileManager.instance.SetTileSet(tileset);
        for (int i = 0; i < columnNumber; i++) {
            for (int j = 0; j < rowNumber; j++) {
                TileInfo tileInfo = levelTiles[i, j];
                GameObject tile = Instantiate(tilePrefab, new Vector3(Constant.tileWidth*i, Constant.tileHeight*j, 0), Quaternion.identity);
                Tile tileComponent = tile.GetComponent<Tile>();
                tileComponent.tileInfo = tileInfo;
                tileComponent.x = i;
                tileComponent.y = j;
                tile.GetComponent<Tile>().tileInfo = tileInfo;
                tile.GetComponent<SpriteRenderer>().sprite = getSpriteForTile(i, j);
                tile.name = "Tile@["+i+","+j+"]";
                tile.transform.SetParent(levelContainer.transform);
                // Only the three wall types get a solid collider and the Wall tag; floor tiles
                // keep whatever the prefab sets.
                if(tileInfo.type == TileInfo.Type.CorridorWall || tileInfo.type == TileInfo.Type.RoomWall || tileInfo.type == TileInfo.Type.HardenedWall) {
                    tile.GetComponent<BoxCollider2D>().isTrigger = false;
                    tile.tag = "Wall";
                }
                // Content on a wall tile is never spawned; only room and corridor floors produce
                // items or enemies.
                if (tileInfo.content != null) {
                    if (tileInfo.type == TileInfo.Type.RoomFloor || tileInfo.type == TileInfo.Type.CorridorFloor) {
                        OverworldManager.instance.SpawnItem(i, j, tileInfo.content);
                    }
                }
            }
        }
    }

    /// <summary>
    /// After Clear, tilesByType is null, so placeRandomItems and SetTile need a new generateLevel
    /// before use.
    /// </summary>
    public void Clear() {
        if (levelContainer != null) {
            Destroy(levelContainer);
        }
        levelContainer = null;
        levelTiles = null;
        subTiles = null;
        tilesByType = null;
    }

    /// <summary>
    /// Each round searches the current spawn-to-exit path and puts a door on the corridor-floor
    /// tile closest to its exit end, then searches again; the loop ends only when getPath returns
    /// no positions. If no corridor floor lies on the path, the scan ends on positions[0] and the
    /// door goes there. Then one key per door is placed inside the region still reachable from the
    /// spawn point.
    /// </summary>
    private void placeDoorAndKey(AStar.Position from, AStar.Position to) {
        AStar path = new AStar(levelTiles, columnNumber, rowNumber);
        IList<AStar.Position> positions = path.getPath(from, to);
        TileInfo corridorWall = new TileInfo(TileInfo.Type.CorridorWall, 0);
        int nbDoorsPlaced = 0;
        while(positions.Count > 0) {
            AStar.Position cutOutPosition = null;
            for (int i = positions.Count-1; i >=0; i--) {
                cutOutPosition = positions[i];
                // Off-grid positions read as corridor wall here, so they can never be chosen as
                // the door tile.
                if (getTileAt(cutOutPosition.x, cutOutPosition.y, corridorWall).type == TileInfo.Type.CorridorFloor) {
                    break;
                }
            }
            TileInfo tile = getTileAt(cutOutPosition.x, cutOutPosition.y, null);
            tile.content = doorData;
            nbDoorsPlaced++;
            path = new AStar(levelTiles, columnNumber, rowNumber);
            positions = path.getPath(from, to);
        }
        Dictionary<int, List<AStar.Position>> connexComponent = new Dictionary<int, List<AStar.Position>>();
        List<string> visited = new List<string>();
        // Flooding from the spawn stops at tiles holding an UnlockableItem with a key, so
        // component 0 is the area reachable before any door is opened.
        floodTileAt(from.x, from.y, 0, connexComponent, visited);
        for (; nbDoorsPlaced > 0; nbDoorsPlaced--) {
            AStar.Position keyPosition = null;
            TileInfo keyTile = null;
            int count = 0;
            bool keyPlaced = false;
            do {
                keyPosition = connexComponent[0][UnityEngine.Random.Range(0, connexComponent[0].Count)];
                keyTile = getTileAt(keyPosition.x, keyPosition.y, null);
                // Empty tiles are preferred; after more than 20 draws any tile not already holding
                // a key is overwritten, so the loop ends as long as the component has a tile
                // without a key.
                if (keyTile.content == null || (count > 20 && keyTile.content != doorKeyData)) {
                    keyTile.content = doorKeyData;
                    keyPlaced = true;
                }
                ++count;
            } while (keyTile == null || !keyPlaced);
        }
    }

    /// <summary>
    /// Picks a random allowed room as the exit room and the allowed room whose center is farthest
    /// from it as the spawn room. Returns false when the rerolls run out, and generateLevel then
    /// retries. Random rooms (room.room == null) are always allowed; custom rooms only when
    /// allowSpawnAndExit is set.
    /// </summary>
    private bool placeSpawnAndExitPoints(IList<LevelPart> rooms) {
        LevelPart indexRoom = rooms[UnityEngine.Random.Range(0, rooms.Count)];
        int maxTries = 0;
        while (maxTries < (2 * rooms.Count) &&
            (indexRoom == null || 
            (indexRoom.room != null && !indexRoom.room.allowSpawnAndExit)
            ))
        {
            indexRoom = rooms[UnityEngine.Random.Range(0, rooms.Count)];
            maxTries++;
        }
        // With 3 rooms up to 6 rerolls are made; reaching 6 gives false even if the last roll
        // found an allowed room.
        if(maxTries >= (2 * rooms.Count)) {
            return false;
        }
        int maxDist = 0;
        LevelPart chosenRoom = null;
        indexRoom.updateCenter(levelTiles);
        foreach (LevelPart room in rooms) {
            if (room.room != null && !room.room.allowSpawnAndExit)
                continue;
            room.updateCenter(levelTiles);
            int dist = indexRoom.distanceBetweenCenters(room, levelTiles, true);
            // chosenRoom == null takes the first allowed room even at distance 0. After that only
            // a strictly larger distance replaces it, so ties keep the earlier room.
            if (dist > maxDist || chosenRoom == null) {
                maxDist = dist;
                chosenRoom = room;
            }
        }
        
        maxTries = 0;
        do {
            spawnPoint = chosenRoom.selectRandomTile(TileInfo.Type.RoomFloor, levelTiles);
        } while (getTileAt(spawnPoint.x, spawnPoint.y, null).content != null && maxTries++ < 50);
        getTileAt(spawnPoint.x, spawnPoint.y, null).content = spawnPointData;

        maxTries = 0;
        if (!OverworldManager.instance.isBossLevel) {
            do {
                // The exit goes in indexRoom, the starting room of the distance search, so spawn
                // and exit are as far apart as the centers allow.
                exitPoint = indexRoom.selectRandomTile(TileInfo.Type.RoomFloor, levelTiles);
            } while (getTileAt(exitPoint.x, exitPoint.y, null).content != null && maxTries++ < 50);
            getTileAt(exitPoint.x, exitPoint.y, null).content = exitPointData;
        }

        return true;
    }

    /// <summary>
    /// Carves an A* path where only HardenedWall blocks, so corridors cut through corridor walls
    /// and room walls. Path tiles that were room floor or room wall become RoomFloor, so a cut room
    /// wall turns into a room-floor gap. All other path tiles become CorridorFloor with variation
    /// 1.
    /// </summary>
    private void connectPoints(int xS, int yS, int xE, int yE) {
        AStar path = new AStar(levelTiles, columnNumber, rowNumber, (t) => { return t.type == TileInfo.Type.HardenedWall; });
        IList<AStar.Position> positions = path.getPath(new AStar.Position(xS, yS), new AStar.Position(xE, yE));
        foreach (AStar.Position position in positions) {
            TileInfo newTile = new TileInfo(TileInfo.Type.CorridorFloor, 1);
            if(levelTiles[position.x, position.y].type == TileInfo.Type.RoomFloor || levelTiles[position.x, position.y].type == TileInfo.Type.RoomWall) {
                newTile.type = TileInfo.Type.RoomFloor;
            }
            // Each carved tile independently gets an enemy with chance spawnProbability. The enemy
            // is stored on the old tile and then passed to SetTile, which keeps it on the new
            // tile.
            if (enemies.Length > 0 && UnityEngine.Random.Range(0, 100)/100f < spawnProbability) {
                levelTiles[position.x, position.y].content = enemies[UnityEngine.Random.Range(0, enemies.Length)];
            }
            SetTile(position.x, position.y, newTile.type, newTile.variation, levelTiles[position.x, position.y].content);
        }
    }

    /// <summary>
    /// Iterative depth-first flood from (x, y) that records every reachable floor tile under key
    /// counter. Off-grid cells read as hardened wall, and walls and locked tiles (UnlockableItem
    /// with a key) stop the spread. visitedTiles uses "x-y" strings and is shared between calls, so
    /// a tile joins at most one component and later floods skip it.
    /// </summary>
    private void floodTileAt(int x, int y, int counter, Dictionary<int, List<AStar.Position>> connexComponent, List<string> visitedTiles) {
        Stack<AStar.Position> stack = new Stack<AStar.Position>();
        TileInfo hardenedWall = new TileInfo(TileInfo.Type.HardenedWall, 0);

        int idComponent = counter;
        connexComponent[idComponent] = new List<AStar.Position>();
        stack.Clear();
        stack.Push(new AStar.Position(x, y));
        while(stack.Count > 0) {
            AStar.Position currentPosition = stack.Pop();
            TileInfo currentTile = getTileAt(currentPosition.x, currentPosition.y, hardenedWall);
            if (!visitedTiles.Contains(currentPosition.x+"-"+currentPosition.y)
                && currentTile.type != TileInfo.Type.CorridorWall
                 && currentTile.type != TileInfo.Type.RoomWall
                  && currentTile.type != TileInfo.Type.HardenedWall) {
                if(!(currentTile.content is UnlockableItem) || (currentTile.content as UnlockableItem).keyToUnlock == null) {
                    connexComponent[idComponent].Add(currentPosition);
                    stack.Push(new AStar.Position(currentPosition.x - 1, currentPosition.y));
                    stack.Push(new AStar.Position(currentPosition.x + 1, currentPosition.y));
                    stack.Push(new AStar.Position(currentPosition.x, currentPosition.y - 1));
                    stack.Push(new AStar.Position(currentPosition.x, currentPosition.y + 1));
                }
            }
            // Blocked cells are marked visited too, so each cell is tested once per shared visited
            // list.
            visitedTiles.Add(currentPosition.x + "-" + currentPosition.y);
        }
        if(connexComponent[idComponent].Count <= 1) {
            Debug.Log("HI");
        }
    }

    /// <summary>
    /// Labels every unvisited, unlocked floor tile's component, then chains the components in
    /// random order. Each step joins a random tile of the current seed to a random tile of another
    /// component, then drops the seed and moves on. With components {0,1,2}, seed 1 and candidate 2
    /// are joined, 1 is dropped, then 2 is joined to 0, so n components take n-1 corridors.
    /// Components are not recomputed after carving.
    /// </summary>
    private void ensureConnectivity() {
        Dictionary<int, List<AStar.Position>> connexComponent = new Dictionary<int, List<AStar.Position>>();

        int counter = 0;
        List<string> visitedTiles = new List<string>();
        for (int i = 0; i < columnNumber; ++i) {
            for(int j = 0; j < rowNumber; ++j) {
                TileInfo tile = getTileAt(i, j, null);
                if(visitedTiles.Contains(i+"-"+j) || tile.type == TileInfo.Type.CorridorWall 
                        || tile.type == TileInfo.Type.RoomWall || tile.type == TileInfo.Type.HardenedWall)
                    continue;
                if (tile.content is UnlockableItem && (tile.content as UnlockableItem).keyToUnlock != null) {
                    continue;
                }
                floodTileAt(i, j, counter++, connexComponent, visitedTiles);
            }
        }
        List<int> toConnect = new List<int>(connexComponent.Keys);
        int seed = toConnect[UnityEngine.Random.Range(0, toConnect.Count)];
        int candidate = seed;
        while (toConnect.Count > 1) {
            // After a step seed equals candidate, so this loop always rerolls until it draws a
            // component that is still listed and different.
            while (candidate == seed) {
                candidate = toConnect[UnityEngine.Random.Range(0, toConnect.Count)];
            }
            AStar.Position startPos = connexComponent[seed][UnityEngine.Random.Range(0, connexComponent[seed].Count)];
            if(connexComponent[candidate].Count <= 1) {
                Debug.Log("HI");
            }
            AStar.Position endPos = connexComponent[candidate][UnityEngine.Random.Range(0, connexComponent[candidate].Count)];
            connectPoints(startPos.x, startPos.y, endPos.x, endPos.y);
            toConnect.Remove(seed);
            seed = candidate;
        }
    }
    
    /*
     * This function relies on StichedTileManager singleton
     * It needs to be initialized with a tileset first
     * It also relies on our sub-tileset grid, that squashes "don't cares" into 
     * floors. This allows a cleaner logic for the stitching
     * Stitching decisive predicate :
     *      SubTile i,j for a sprite is a "don't care" if :
     *      * sprite(i,j) = 0 and main(i,j) = floor
     *      * sprite(i,j) = 1 and main(i,j) = wall
     */
    private Sprite getSpriteForTile(int i, int j) {
        // Bound checks
        if (i < 0 || j < 0 || i >= columnNumber || j >= rowNumber) {
            return null;
        }
        // Reads the tile's four sub-tiles, which applyTileSet has set to variation numbers, in the
        // order top-left, top-right, bottom-left, bottom-right; sub-tiles off the grid count as 0.
        return StitchedTileManager.instance.GetTile(getSubTileAt(2 * i, 2 * j + 1, 0),
            getSubTileAt(2 * i + 1, 2 * j + 1, 0),
            getSubTileAt(2 * i, 2 * j, 0),
            getSubTileAt(2 * i + 1, 2 * j, 0));
    }


    // Precondition : subTileArray is already initialized
    private int getVariationForPattern(int[] pattern) {
        // W is the wildcard value: a model cell set to W accepts any sub-tile.
        int W = -1;
        /*
         * Pattern indexes, read from top left to bottom right
         *    0  1  2  3  4
         *    5  6  7  8  9
         *   10 11 12 13 14
         *   15 16 17 18 19
         *   20 21 22 23 24
         */
        Func<int[], int[], bool> patternTest = (int[] model, int[] value) => {
            // Loops over pattern.Length, so every model must have 25 entries like the window built
            // in applyTileSet.
            for (int index = 0; index < pattern.Length; index++) {
                if (model[index] == W) continue;
                if (model[index] != value[index]) return false;
            }
            return true;
        };
        // Templates are tested in this order and the first match wins, so a window that fits
        // several templates gets the number of the earliest one; reordering them changes the
        // chosen sprites.
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, W, W, W,
            W, 1, 1, 1, W,
            W, W, 0, W, W,
            W, W, W, W, W
           }, pattern)) {
            return 8;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, W, 1, 0, W
           }, pattern)) {
            return 30;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, 0, 1, W, W
           }, pattern)) {
            return 31;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, W, 0, W, W
           }, pattern)) {
            return 21;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, 1, 1, 1, W,
            W, W, W, W, W,
            W, W, W, W, W
           }, pattern)) {
            return 7;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, 0, 1, 1, W,
            W, 0, 1, 1, W,
            W, W, 0, W, W
           }, pattern)) {
            return 22;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, 1, 1, 0, W,
            W, 1, 1, 0, W,
            W, W, 0, W, W
           }, pattern)) {
            return 23;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, W, W, W,
            W, W, 1, 1, W,
            W, 0, 1, 1, W,
            W, W, 0, W, W
           }, pattern)) {
            return 11;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, W, W, W,
            W, 1, 1, W, W,
            W, 1, 1, 0, W,
            W, W, 0, W, W
           }, pattern)) {
            return 12;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 1, W, W,
            W, 0, 1, W, W,
            W, W, 1, W, W,
            W, W, W, W, W
               }, pattern)) {
            return 9;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 1, W, W,
            W, W, 1, 0, W,
            W, W, 1, W, W,
            W, W, W, W, W
           }, pattern)) {
            return 10;
        }
        if (patternTest(new int[] {
            W, W, 0, W, W,
            W, W, 1, W, W,
            W, 1, 1, W, W,
            W, 0, 1, W, W,
            W, W, W, W, W
           }, pattern)) {
            return 9;
        }
        if (patternTest(new int[] {
            W, W, 0, W, W,
            W, W, 1, W, W,
            W, W, 1, 1, W,
            W, W, 1, 0, W,
            W, W, W, W, W
               }, pattern)) {
            return 10;
        }
        if (patternTest(new int[] {
            W, W, 1, W, W,
            W, W, 1, 1, W,
            W, 0, 1, 1, W,
            W, W, 0, W, W,
            W, W, W, W, W
               }, pattern)) {
            return 13;
        }
        if (patternTest(new int[] {
            W, W, 1, W, W,
            W, 1, 1, W, W,
            W, 1, 1, 0, W,
            W, W, 0, W, W,
            W, W, W, W, W
               }, pattern)) {
            return 14;
        }
        if (patternTest(new int[] {
            W, W, 0, W, W,
            W, 0, 1, 1, W,
            W, 0, 1, 1, W,
            W, W, 0, W, W,
            W, W, W, W, W
               }, pattern)) {
            return 24;
        }
        if (patternTest(new int[] {
            W, W, 0, W, W,
            W, 1, 1, 0, W,
            W, 1, 1, 0, W,
            W, W, 0, W, W,
            W, W, W, W, W
               }, pattern)) {
            return 25;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, 0, 1, 1, W,
            W, W, 1, 1, W,
            W, W, W, W, W
           }, pattern)) {
            return 15;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 0, W, W,
            W, 1, 1, 0, W,
            W, 1, 1, W, W,
            W, W, W, W, W
           }, pattern)) {
            return 16;
        }
        if (patternTest(new int[] {
            W, W, 1, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, W, 1, 0, W,
            W, W, W, W, W
               }, pattern)) {
            return 10;
        }
        if (patternTest(new int[] {
            W, W, 1, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, 0, 1, W, W,
            W, W, W, W, W
           }, pattern)) {
            return 9;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 1, 0, W,
            W, 1, 1, 1, W,
            W, W, 1, 1, W,
            W, W, 1, 1, W
               }, pattern)) {
            return 19;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, 0, 1, W, W,
            W, 1, 1, 1, W,
            W, 1, 1, W, W,
            W, 1, 1, W, W
               }, pattern)) {
            return 20;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 1, 0, W,
            W, 1, 1, 1, W,
            W, W, 1, 1, W,
            W, W, 1, 0, W
               }, pattern)) {
            return 29;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, 0, 1, W, W,
            W, 1, 1, 1, W,
            W, 1, 1, W, W,
            W, 0, 1, W, W
               }, pattern)) {
            return 28;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 1, 0, W,
            W, 1, 1, 1, W,
            W, W, 1, W, W,
            W, W, 0, W, W
           }, pattern)) {
            return 27;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, 0, 1, W, W,
            W, 1, 1, 1, W,
            W, W, 1, W, W,
            W, W, 0, W, W
               }, pattern)) {
            return 26;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, 1, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, W, 0, W, W
               }, pattern)) {
            return 6;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, W, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, W, 1, 0, W
               }, pattern)) {
            return 17;
        }
        if (patternTest(new int[] {
            W, W, W, W, W,
            W, W, W, W, W,
            W, W, 1, W, W,
            W, 1, 1, 1, W,
            W, 0, 1, W, W
               }, pattern)) {
            return 18;
        }
        // When no template matches, the result is the center cell's own value: (25+1)/2-1 = 12,
        // i.e. the raw 0/1 flag of the sub-tile.
        return pattern[(pattern.Length+1) / 2 - 1];
    }
    
    /// <summary>
    /// Rebuilds subTiles from levelTiles and then replaces every sub-tile with a variation number
    /// computed from its 5×5 neighbourhood (size 2 on each side).
    /// </summary>
    private void applyTileSet() {
        generateSubTiles();
        int size = 2;
        int totalSize = 1 + 2 * size;
        applyRuleToSubTiles((environment) => {
            int[] modelToApply = new int[totalSize * totalSize];
            int counter = 0;
            // The environment is indexed [x, y] with y upward, so rows are read from the top (y
            // offset +2) down, left to right, matching the index diagram. Index 0 is the sub-tile
            // at (-2,+2) and index 12 is the center.
            for (int i = totalSize - 1; i >= 0; --i) {
                for (int j = 0; j < totalSize; ++j) {
                    modelToApply[counter++] = environment[j, i];
                }
            }
            return getVariationForPattern(modelToApply);
        }, size);
    }

    // sub tiles : we need a refined grid in order to account for sprites
    // who take place on 4 base tiles, this allows us to have 2x2 sub tiles related
    // to a base tile
    private void generateSubTiles() {
        // Each tile becomes a 2×2 block with the same flag: 1 for any of the three wall types, 0
        // otherwise.
        subTiles = new int[2 * columnNumber, 2 * rowNumber];
        for (int i = 0; i < columnNumber; ++i) {
            for (int j = 0; j < rowNumber; ++j) {
                int wall = ((levelTiles[i, j].type == TileInfo.Type.CorridorWall || levelTiles[i, j].type == TileInfo.Type.RoomWall 
                    || levelTiles[i, j].type == TileInfo.Type.HardenedWall) ? 1 : 0);
                subTiles[2 * i, 2 * j] = wall;
                subTiles[2 * i + 1, 2 * j] = wall;
                subTiles[2 * i, 2 * j + 1] = wall;
                subTiles[2 * i + 1, 2 * j + 1] = wall;
            }
        }
    }

    /////////////// Generation guts
    // the area is where to generate a random room. It defaults to the whole grid
    private LevelPart generateRandomRoom(LevelPart area = null) {
        // Sizes a room inside the given area. It keeps a one-tile gap on each axis of at least 16
        // tiles, takes 60–99 % of the remaining span (at least 3), and offsets the room randomly
        // inside it.
        area = area ?? new LevelPart(0, 0, columnNumber, rowNumber);
        // wall Thickness
        int thickX = 1;
        int thickY = 1;
        // If the area is too small, don't add any thickness
        if (area.width < 16) thickX = 0;
        if (area.height < 16) thickY = 0;
        // size  margin (at least 60 %)
        int sizeWidth = 0, sizeHeight = 0;

        // adding a margin at least 60 % of the actual area to create the room
        sizeWidth = System.Math.Max((UnityEngine.Random.Range(60, 100) * (area.width - 2 * thickX)) / 100, 3);
        // Range(60,100) yields 60..99. With width 20 the gap is 1 and the span is 18, so a roll of
        // 75 gives 18*75/100 = 13.
        sizeHeight = System.Math.Max((UnityEngine.Random.Range(60, 100) * (area.height - 2 * thickY)) / 100, 3);
        // adding random margin
        int marginLeft = thickX + UnityEngine.Random.Range(0, area.width - 2*thickX - sizeWidth - 1);
        int marginBottom = thickY + UnityEngine.Random.Range(0, area.height - 2*thickY - sizeHeight - 1);
        // if room is too small, force it to fill the whole area
        if ((area.width <= 7 && UnityEngine.Random.Range(0, 100) >= 65) || area.width <= 5) {
            sizeWidth = area.width;
            marginLeft = 0;
        }
        if ((area.height <= 7 && UnityEngine.Random.Range(0, 100) >= 65) || area.height < 5) {
            sizeHeight = area.height;
            marginBottom = 0;
        }
        // The room keeps the leaf's depth and id instead of taking a new id from the node counter.
        return new LevelPart(area.x + marginLeft, area.y + marginBottom, sizeWidth, sizeHeight, area.depth, area.id);
    }
    // Select a custom room from a list, based on its constraints relative to the area size
    private LevelPart generateCustomRoom(LevelPart area = null) {
        area = area ?? new LevelPart(0, 0, columnNumber, rowNumber);
        int x, y;
        int customWidth = 0, customHeight = 0;
        int minDistToBorderSide = 1, minDistToBorderVertical = 1; // distance to 1 = thickness of walls
        CustomRoomData roomData = null;
        List<CustomRoomData> compatibleRooms = new List<CustomRoomData>();
        // Rooms are scanned in array order, and the loop stops at the first one under its limit
        // that fits, so compatibleRooms holds at most one entry.
        foreach (CustomRoomData room in customRooms) {
            if (room.currentlyInLevel >= room.limitPerLevel) {
                continue;
            }
            customHeight = room.GetHeight();
            if(customHeight >= area.height - 2*minDistToBorderVertical) {
                continue;
            }
            customWidth = room.GetWidth();
            if(customWidth >= area.width - 2*minDistToBorderSide) {
                continue;
            }
            compatibleRooms.Add(room);
            break;
        }
        if(compatibleRooms.Count > 0) {
            roomData = compatibleRooms[UnityEngine.Random.Range(0, compatibleRooms.Count)];
            customHeight = roomData.GetHeight();
            customWidth = roomData.GetWidth();
        }
        else {
            return null;
        }
        // The offset from the area's corner starts at 0. With area width 20 and room width 8, x is
        // 0..9, so the room ends by column 17 of the area.
        x = UnityEngine.Random.Range(0, area.width - 2 * minDistToBorderSide - customWidth);
        y = UnityEngine.Random.Range(0, area.height - 2 * minDistToBorderVertical - customHeight);
        return new LevelPart(area.x + x, area.y + y, customWidth, customHeight, area.depth, area.id, roomData);
    }
    /*
     * Rooms are paint on the room outlined by the LevelPart
     * If it's a random room the whole tiles of the part are used as a room with border set as wall
     * If it's a custom room the top left corner of the room as the top left corner of the LevelPart
     * and is painted accordingly
     */
    private void paintLevelPartAsRoom(LevelPart room) {
        // Random rooms get walls on their outer ring and floor inside. Ring cells that are already
        // floor or hardened wall keep their type, so corridors and openings already painted
        // survive.
        if(room.room == null) {
            for (int i = room.y; i < room.y + room.height; i++) {
                for (int j = room.x; j < room.x + room.width; j++) {
                    if (i == room.y || i == (room.y + room.height - 1) || j == room.x || j == (room.x + room.width - 1)) {
                        // Wall
                        // Avoid removing corridors
                        TileInfo.Type currentTileType = getTileAt(j, i, null).type;
                        if (currentTileType != TileInfo.Type.RoomFloor && currentTileType !=TileInfo.Type.CorridorFloor 
                            && currentTileType != TileInfo.Type.HardenedWall) {
                            SetTile(j, i, TileInfo.Type.RoomWall);
                        }
                    } else {
                        // Floor
                        ItemData content = null;
                        // Each interior floor tile independently gets an enemy with chance
                        // spawnProbability.
                        if (enemies.Length > 0 && UnityEngine.Random.Range(0, 100) / 100f < spawnProbability) {
                            content = enemies[UnityEngine.Random.Range(0, enemies.Length)];
                        }
                        if (getTileAt(j, i, null).type != TileInfo.Type.HardenedWall) {
                            SetTile(j, i, TileInfo.Type.RoomFloor, 1, content);
                        }
                    }
                }
            }
        }
        else {
            // The custom layout's first row is its top row, so row j is painted at y = room.y +
            // height - 1 - j. Painting is unconditional and replaces whatever was there.
            TileInfo[,] roomTileArray = room.room.getTileArray();
            // start at top left to end at bottom right
            for(int i = 0; i < room.width; ++i) {
                for(int j = 0; j < room.height; ++j) {
                    SetTile(room.x + i, room.y + (room.height - 1 - j), roomTileArray[i,j].type, roomTileArray[i,j].variation, roomTileArray[i, j].content);
                }
            }
        }
    }

    // getters
    public TileInfo getTileAt(int i, int j, TileInfo defaultTile) {
        // Off-grid reads return the caller's default instead of throwing. Callers pass a wall
        // default to treat the outside as blocked, or null where they stay in bounds.
        return (i >= 0 && j >= 0 && i < columnNumber && j < rowNumber) ? levelTiles[i, j] : defaultTile;
    }

    private int getSubTileAt(int i, int j, int defaultSubTile) {
        return (i >= 0 && j >= 0 && i < 2 * columnNumber && j < 2 * rowNumber) ? subTiles[i, j] : defaultSubTile;
    }
    
    // rules
    private void applyRuleToTiles(Func<TileInfo[,], TileInfo> rule) {
        TileInfo[,] newLevel = new TileInfo[columnNumber, rowNumber];
        TileInfo[,] environment = new TileInfo[3, 3];
        TileInfo corridorWall = new TileInfo(TileInfo.Type.CorridorWall, 0);
        for (int i = 0; i < columnNumber; i++) {
            for (int j = 0; j < rowNumber; j++) {
                for (int x = -1; x < 2; x++) {
                    for (int y = -1; y < 2; y++) {
                        environment[x + 1, y + 1] = getTileAt(i + x, j + y, corridorWall);
                    }
                }
                newLevel[i, j] = rule(environment);
            }
        }
        levelTiles = newLevel;
        tilesByType = new Dictionary<TileInfo.Type, IList<TileInfo>>();
        foreach (TileInfo.Type value in Enum.GetValues(typeof(TileInfo.Type))) {
            tilesByType[value] = new List<TileInfo>();
        }
        foreach(TileInfo tile in levelTiles) {
            tilesByType[tile.type].Add(tile);
        }
    }

    /// <summary>
    /// Same double-buffered scheme on sub-tiles with a (1+2·size) square window; off-grid sub-tiles
    /// read as 1, i.e. wall.
    /// </summary>
    private void applyRuleToSubTiles(Func<int[,], int> rule, int environmentSize = 1) {
        int corridorWall = 1;
        int[,] nSubTiles = new int[2 * columnNumber, 2 * rowNumber];
        int[,] environment = new int[1 + 2 * environmentSize, 1 + 2 * environmentSize];
        for (int i = 0; i < 2 * columnNumber; i++) {
            for (int j = 0; j < 2 * rowNumber; j++) {
                for (int x = -environmentSize; x < environmentSize + 1; x++) {
                    for (int y = -environmentSize; y < environmentSize + 1; y++) {
                        environment[x + environmentSize, y + environmentSize] = getSubTileAt(i + x, j + y, corridorWall);
                    }
                }
                nSubTiles[i, j] = rule(environment);
            }
        }
        subTiles = nSubTiles;
    }

    /// <summary>
    /// Gives other code a pathfinder over the current grid; isWall is passed through unchanged to
    /// AStar.
    /// </summary>
    public AStar getAStar(Func<TileInfo, bool> isWall = null) {
        return new AStar(levelTiles, columnNumber, rowNumber, isWall);
    }

    // Debugs
    private void debugLog() {
        // Each output line lists one column i (all its rows), so the printed text is the grid
        // turned on its side.
        string output = string.Empty;
        for (int i = 0; i < columnNumber; i++) {
            for (int j = 0; j < rowNumber; j++) {
                output += levelTiles[i, j];
            }
            output += '\n';
        }
        Debug.Log(output);
    }

    private void debugShowTreeStruct(LevelPart node) {
        // Draws every node's rectangle, parents before children.
        node.VisitAfter((n) => { n.debugShow(); });
    }

    /// <summary>
    /// Puts item on random empty tiles of floorType from tilesByType. It stops after placing
    /// quantity items or after 64 draws in total, whichever comes first, and logs an error when the
    /// draw limit is hit.
    /// </summary>
    public void placeRandomItems(TileInfo.Type floorType, ItemData item, int quantity=1) {
        int maxTries = 0;
        while(quantity > 0 && maxTries < 64) {
            TileInfo tile = tilesByType[floorType][UnityEngine.Random.Range(0, tilesByType[floorType].Count - 1)];
            if (tile.content == null) {
                tile.content = item;
                --quantity;
            }
            maxTries++;
        }
        if (maxTries >= 64) {
            Debug.LogError("Could not place the remaining "+ quantity + " item of type " + item);
        }
    }
    /// <summary>
    /// The only writer that keeps tilesByType in step: it removes the old TileInfo from its type
    /// list and adds a new one. A null content keeps the old tile's content, so this method cannot
    /// clear content. Off-grid calls are logged and ignored.
    /// </summary>
    public void SetTile(int x, int y, TileInfo.Type floorType, int variation = 0, ItemData content = null) {
        if(x < 0 || y < 0 || x >= columnNumber || y >= rowNumber) {
            Debug.Log("Cannot place tile at " + x + ", " + y);
            return;
        }
        TileInfo oldTileInfo = levelTiles[x, y];
        if (oldTileInfo != null) {
            tilesByType[oldTileInfo.type].Remove(oldTileInfo);
        }
        levelTiles[x, y] = new TileInfo(floorType, variation, content != null ? content : (levelTiles[x, y] != null ? levelTiles[x, y].content : null));
        tilesByType[floorType].Add(levelTiles[x, y]);
    }

    // A node in the BSP tree
    public class LevelPart
    {
        /// <summary>
        /// Static and never reset, so node ids keep growing across generations; ids only need to
        /// differ between nodes.
        /// </summary>
        private static int nodeCounter = 0;
        // The coordinates, size and depth of the Node in the tree
        public int x;
        public int y;
        public int width;
        public int height;
        public int depth;
        public int id;
        // The children, aka. split
        public IList<LevelPart> children;
        // assigned room
        public CustomRoomData room;

        /// <summary>
        /// Cached by updateCenter; both are 0 until it first runs.
        /// </summary>
        public int xCenter;
        public int yCenter;

        /// <summary>
        /// A negative id draws the next counter value; rooms built from a leaf pass the leaf's id
        /// so they share it.
        /// </summary>
        public LevelPart(int x, int y, int width, int height, int depth = 0, int id=-1, CustomRoomData room=null)
        {
            this.x = x;
            this.y = y;
            this.width = width; 
            this.height = height;
            this.depth = depth;
            this.room = room;
            if(id < 0)
                this.id = nodeCounter++;
            else
                this.id = id;
            this.children = new List<LevelPart>();
        }

        /// <summary>
        /// Used only by the default split rule in RecursiveSplit; generateLevel passes its own rule
        /// with cutoutDepthThreshold.
        /// </summary>
        public static int depthThreshold = 2;
        public static float splitProbability = 0.5f;
    
        /// <summary>
        /// Runs action on this node before visiting its children, so children created by action are
        /// visited next; that is how RecursiveSplit reaches new nodes.
        /// </summary>
        public void VisitAfter(Action<LevelPart> action)
        {
            action(this);
            foreach (LevelPart child in this.children)
            {
                child.VisitAfter(action);
            }
        }


          /// <summary>
          /// Runs action on all children first and on this node last.
          /// </summary>
          public void VisitBefore(Action<LevelPart> action)
        {
            foreach (LevelPart child in this.children)
            {
                child.VisitBefore(action);
            }
            action(this);
        }

        /// <summary>
        /// One pre-order walk both splits and descends into the new halves, until the rule stops
        /// splitting or parts get too small.
        /// </summary>
        public void RecursiveSplit(Action<LevelPart> split = null)
        {
            split = split ?? new Action<LevelPart>((b) => {
                if (b.depth <= LevelPart.depthThreshold || UnityEngine.Random.Range(0, 100) / 100f < LevelPart.splitProbability)
                    b.SplitIntoTwo();
            });
            VisitAfter(split);
        }
        
        /// <summary>
        /// Cuts along the longer side: when height &gt; width the halves are stacked on y,
        /// otherwise side by side on x. A side under 10 is not cut, and the other side is used
        /// instead; when both are under 10 the part stays a leaf.
        /// </summary>
        public void SplitIntoTwo()
        {
            // Deciding which side to slash.
            bool splitVertically = (height > width);
            // min size for width
            int minSizeCutWidth = 10;
            int minSizeCutHeight = 10;
            // If the height is too small        
            if (splitVertically && height < minSizeCutHeight)
            {
                if (width < minSizeCutWidth)
                {
                    // Cannot cut anywhere, return        
                    return;
                }
                // Change the cutting direction        
                splitVertically = false;
            }
            // Same for horizontal axis        
            if (!splitVertically && width < minSizeCutWidth)
            {
                if (height < minSizeCutHeight)
                {
                    return;
                }
                splitVertically = true;
            }
            // Room left to cut after cut margin
            int newSize = (splitVertically ? height : width) - 4;
            // Generating the split position        
            int splitPos =  2 + newSize / 2 + UnityEngine.Random.Range(0, (2 * newSize) / 5);

            // Making room for two children.        
            this.children.Clear();

            // Left root       
            this.children.Add(new LevelPart(     
                this.x,                          
                this.y,                          
                splitVertically ? width : splitPos,      
                splitVertically ? splitPos : height,       
                depth + 1)
            );

            
            // Right root       
            this.children.Add(new LevelPart(          
                splitVertically ? x : x + splitPos,                            
                splitVertically ? y + splitPos : y,                            
                splitVertically ? width : width - splitPos,                              
                splitVertically ? height - splitPos : height,
                depth + 1)                 
            );
        }

        /// <summary>
        /// Collects this node and its descendants in pre-order, appending to the given list if one
        /// is passed.
        /// </summary>
        public List<LevelPart> AsList(List<LevelPart> nodes = null)
        {
            nodes = nodes ?? new List<LevelPart>();
            this.VisitAfter(n => { nodes.Add(n); });
            return nodes;
        }

        private string indentToString(int indent = 0)
        {
            // One line per node, "id(x y width height)", indented two spaces per tree level.
            string indentString = (new string(' ', indent * 2)) + id + "(" + x + " " + y + " " + width + " " + height + ")\n";
            foreach (LevelPart child in children)
                indentString += child.indentToString(indent + 1);
            return indentString;
        }

        public override string ToString()
        {
            return indentToString(0);
        }

        /// <summary>
        /// Outlines the part half a tile outside its tile centers for 6000 seconds, drawn over
        /// other geometry (depthTest false).
        /// </summary>
        public void debugShow() {
            Color color = Color.green;
            Debug.DrawLine(new Vector3(Constant.tileWidth * (x-0.5f), Constant.tileHeight * (y-0.5f), 1), 
                new Vector3(Constant.tileWidth * (x+width-0.5f), Constant.tileHeight * (y-0.5f), 1), color, 6000, false);
            Debug.DrawLine(new Vector3(Constant.tileWidth * (x+width-0.5f), Constant.tileHeight * (y-0.5f), 1),
                new Vector3(Constant.tileWidth * (x+width-0.5f), Constant.tileHeight * (y+height-0.5f), 1), color, 6000, false);
            Debug.DrawLine(new Vector3(Constant.tileWidth * (x+width-0.5f), Constant.tileHeight * (y+height-0.5f), 1),
                new Vector3(Constant.tileWidth * (x-0.5f), Constant.tileHeight * (y+height-0.5f), 1), color, 6000, false);
            Debug.DrawLine(new Vector3(Constant.tileWidth * (x-0.5f), Constant.tileHeight * (y+height-0.5f), 1),
                new Vector3(Constant.tileWidth * (x-0.5f), Constant.tileHeight * (y-0.5f), 1), color, 6000, false);
        }

        /// <summary>
        /// Sets the center to the mean position of the floor tiles in the rectangle. With no floor
        /// it uses the rectangle's middle. When the mean lands off floor (e.g. a hollow or L-shaped
        /// area) it uses the nearest floor tile by Manhattan distance. The float locals x and y
        /// shadow the fields, hence the explicit this.x and this.y in the loops.
        /// </summary>
        public void updateCenter(TileInfo[,] tiles) {
            int count = 0;
            float x = 0, y = 0;
            for (int i = this.y; i < this.y + height; ++i) {
                for (int j = this.x; j < this.x + width; ++j) {
                    if (tiles[j, i].type == TileInfo.Type.RoomFloor || tiles[j, i].type == TileInfo.Type.CorridorFloor) {
                        count++;
                        x += j;
                        y += i;
                    }
                }
            }
            if (count <= 0) {
                this.xCenter = this.x + width / 2;
                this.yCenter = this.y + height / 2;
                return;
            }
            x /= count;
            y /= count;
            // Example: floors at (2,2) and (6,2) give mean (4,2); if that tile is not floor, (2,2)
            // is met first at distance 2 and (6,2) does not beat it.
            if (tiles[(int) x, (int) y].type != TileInfo.Type.RoomFloor && tiles[(int) x, (int) y].type != TileInfo.Type.CorridorFloor) {
                int nearestX = (int) x;
                int nearestY = (int) y;
                int minDist = int.MaxValue;
                for (int i = this.y; i < this.y + height; ++i) {
                    for (int j = this.x; j < this.x + width; ++j) {
                        if (tiles[j, i].type == TileInfo.Type.RoomFloor || tiles[j, i].type == TileInfo.Type.CorridorFloor) {
                            int dist = Math.Abs((int) x - j) + Math.Abs((int) y - i);
                            if (dist < minDist) {
                                minDist = dist;
                                nearestX = j;
                                nearestY = i;
                            }
                        }
                        // This break leaves only the inner loop; the outer loop keeps scanning
                        // rows but cannot find a smaller distance.
                        if (minDist == 0)
                            break;
                    }
                }
                x = nearestX;
                y = nearestY;
            }

            xCenter = (int)x;
            yCenter = (int)y;
        }
        /// <summary>
        /// Manhattan distance between centers; the target is always refreshed, this node only when
        /// updateSelf is true.
        /// </summary>
        public int distanceBetweenCenters(LevelPart target, TileInfo[,] tiles, bool updateSelf = false) {
            if (updateSelf)
                this.updateCenter(tiles);
            target.updateCenter(tiles);
            return Math.Abs(xCenter - target.xCenter) + Math.Abs(yCenter - target.yCenter);
        }
        /// <summary>
        /// Returns a uniformly chosen tile of tileType inside the rectangle. When none exists it
        /// falls back to the stored center, which may not be of that type.
        /// </summary>
        public AStar.Position selectRandomTile(TileInfo.Type tileType, TileInfo[,] tiles) {
            IList<AStar.Position> matchingPositions = new List<AStar.Position>();
            for (int i = this.y; i < this.y + height; ++i) {
                for (int j = this.x; j < this.x + width; ++j) {
                    if (tiles[j, i].type == tileType) {
                        matchingPositions.Add(new AStar.Position(j, i));
                    }
                }
            }
            if (matchingPositions.Count > 0)
                return matchingPositions[UnityEngine.Random.Range(0, matchingPositions.Count)];
            return new AStar.Position(xCenter, yCenter);
        }
    }
}

// The host's part, not the game's: the "Battle" scene and its assets as the editor would have held them, made in code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the battle assets and the Battle scene in code. Register fills the static lists and
/// registers the scene builder. DungeonScene reuses Add, Blank, MakeEntity, AddManagers and the two
/// lists.
/// </summary>
public static class BattleScene
{
    /// <summary>
    /// Both lists stay null until Register runs. DungeonScene reads monsters right after calling
    /// Register, and reads heroes each time its scene loads.
    /// </summary>
    public static List<EntityData> heroes;
    public static List<EntityData> monsters;

    // Assets are made at once, while no scene is loaded; the scene itself each time it loads
    public static void Register()
    {
        Projectile spark = Add<Projectile>("Spark", null);
        // A straight line from value 0 at time 0 to value 1 at time 1. With the AnimationCurve
        // here, Evaluate(0.5) gives 0.5 and any time past 1 gives 1.
        spark.speedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        spark.speed = 8f;
        spark.afterImpactDelay = 0.25f;

        // All six skills share the one spark prefab. Skill.Cast only instantiates it for Magic and
        // Heal skills, because Physical ones bump the target instead. The six patterns are all
        // different, so Entity.GetSkill, which returns the first match, can tell them apart.
        Skill slash = MakeSkill("Slash", Element.Physical, 0, 5, "xx..", spark);
        Skill fire = MakeSkill("Fire", Element.Magic, 3, 7, "x.x.", spark);
        Skill heal = MakeSkill("Heal", Element.Heal, 4, 8, "xxxx", spark);
        Skill smash = MakeSkill("Smash", Element.Physical, 5, 10, "x..x", spark);
        Skill bite = MakeSkill("Bite", Element.Physical, 0, 4, ".x.x", spark);
        Skill spit = MakeSkill("Spit", Element.Magic, 2, 5, "..xx", spark);
        // MakeEntity takes its stats in the order hp, mp, attack, defense, magic, speed, so the
        // Knight has 30 HP, 10 MP and speed 5. Both heroes carry the same four skills in a
        // different order.
        heroes = new List<EntityData>
        {
            MakeEntity("Knight", 30, 10, 6, 3, 2, 5, slash, smash, heal, fire),
            MakeEntity("Mage", 20, 20, 2, 1, 7, 7, slash, fire, heal, smash),
        };
        // Every monster gets the same four skills. DungeonScene builds its balanced enemies from
        // the Goblin's list, monsters[0].
        monsters = new List<EntityData>
        {
            MakeEntity("Goblin", 14, 6, 5, 2, 1, 6, bite, spit, heal, smash),
            MakeEntity("Slime", 18, 4, 3, 3, 3, 2, bite, spit, heal, smash),
            MakeEntity("Bat", 8, 6, 4, 0, 2, 9, bite, spit, heal, smash),
        };

        // The two fighter templates differ only in the BattleAI that the monster gets as its
        // instructionProvider. The player's side gets its input through
        // BattleSystem.playerInputHandler instead.
        Fighter hero = Add<Fighter>("Hero", null);
        hero.bumpTravelTime = 0.25f;
        hero.returnTravelTime = 0.25f;
        Fighter monster = Add<Fighter>("Monster", null);
        monster.bumpTravelTime = 0.25f;
        monster.returnTravelTime = 0.25f;
        monster.instructionProvider = monster.gameObject.AddComponent<BattleAI>();

        FighterStatsDisplay stats = Add<FighterStatsDisplay>("Stats", null);
        stats.gameObject.AddComponent<RectTransform>();
        stats.healthBar = MakeGauge("HP gauge", stats.transform);
        stats.manaBar = MakeGauge("MP gauge", stats.transform);
        stats.healthLabel = Add<Text>("HP label", stats.transform);
        stats.manaLabel = Add<Text>("MP label", stats.transform);

        // These two 16 by 16 images are templates: every pattern display gets their transforms as
        // arrowPrefab and bulletPrefab.
        Image arrow = Add<Image>("Arrow", null);
        arrow.GetComponent<RectTransform>().sizeDelta = new Vector2(16f, 16f);
        Image bullet = Add<Image>("Bullet", null);
        bullet.GetComponent<RectTransform>().sizeDelta = new Vector2(16f, 16f);
        Sprite upArrow = Blank("Up arrow");
        Sprite downArrow = Blank("Down arrow");
        // Listed in the order of Element's values: Physical 0, Magic 1, Heal 2.
        List<Sprite> elementIcons = new List<Sprite> { Blank("Physical icon"), Blank("Magic icon"), Blank("Heal icon") };

        // The builder captures the assets made above, so every load of Battle gets new scene
        // objects but shares the same prefabs, skills and entity data.
        Engine.RegisterScene("Battle", () =>
        {
            Camera camera = Add<Camera>("Main Camera", null);
            // The tag is what Camera.main looks for. The 800 by 600 viewport matches the canvas
            // size set below.
            camera.gameObject.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            ConstantViewportSetter viewport = camera.gameObject.AddComponent<ConstantViewportSetter>();
            viewport.width = 800;
            viewport.height = 600;

            Canvas canvas = Add<Canvas>("Canvas", null);
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 600f);
            PlayerTurnUI turnUI = Add<PlayerTurnUI>("Player turn", canvas.transform);
            turnUI.nameLabel = Add<Text>("Name", turnUI.transform);
            turnUI.castGauge = MakeGauge("Cast gauge", turnUI.transform);
            turnUI.patternDisplay = MakePatternDisplay(turnUI.transform, arrow, bullet, upArrow, downArrow);
            turnUI.skillDisplayList = new List<SkillDisplay>();
            // Four slots, the number of skills every entity made here carries.
            for (int i = 0; i < 4; i++)
            {
                SkillDisplay skillDisplay = Add<SkillDisplay>("Skill " + i, turnUI.transform);
                skillDisplay.elementIcon = Add<Image>("Icon", skillDisplay.transform);
                skillDisplay.elementIconSprites = elementIcons;
                skillDisplay.nameLabel = Add<Text>("Name", skillDisplay.transform);
                skillDisplay.mpCostLabel = Add<Text>("MP cost", skillDisplay.transform);
                skillDisplay.patternDisplay = MakePatternDisplay(skillDisplay.transform, arrow, bullet, upArrow, downArrow);
                turnUI.skillDisplayList.Add(skillDisplay);
            }
            turnUI.targetCursor = Add<Image>("Cursor", turnUI.transform);

            PlayerInstructionProvider input = Add<PlayerInstructionProvider>("Player input", null);
            input.playerUI = turnUI;
            BattleSystem battle = Add<BattleSystem>("Battle system", null);
            battle.playerFighterPrefab = hero.transform;
            battle.computerFighterPrefab = monster.transform;
            battle.fighterStatsDisplayPrefab = stats.transform;
            battle.horizontalSpace = 6f;
            battle.verticalSpace = 2f;
            battle.playerInputHandler = input;

            // The mock is handed the shared hero and monster lists as the player and computer
            // sides.
            MockBattleInstantiator mock = Add<MockBattleInstantiator>("Mock battle", null);
            mock.playerEntityData = heroes;
            mock.computerEntityData = monsters;
            // This runs on every load. Each manager's Awake destroys a copy once an instance
            // already exists, so only the first music and sound managers stay.
            AddManagers();
        });
    }

    /// <summary>
    /// The clip orders must follow the enums, because the managers index them by enum value.
    /// MusicTrack.DUNGEON, value 1, plays "dungeon theme", and SoundEffect.DEATH, value 4, plays
    /// "death".
    /// </summary>
    public static void AddManagers()
    {
        Add<MusicManager>("Music", null).tracks = new List<AudioClip> { Clip("battle theme"), Clip("dungeon theme") };
        Add<SoundEffectManager>("Sounds", null).sounds = new List<AudioClip> { Clip("victory"), Clip("beep low"), Clip("beep high"), Clip("action miss"), Clip("death") };
    }

    /// <summary>
    /// The component is added before parenting. A null parent leaves the object at the root.
    /// Passing false keeps the object's local position rather than its world position.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        T component = gameObject.AddComponent<T>();
        gameObject.transform.SetParent(parent, false);
        return component;
    }

    /// <summary>
    /// Each call makes its own 16 by 16 texture and a sprite covering all of it, pivoted at the
    /// centre.
    /// </summary>
    public static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0f, 0f, 16f, 16f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// One sample, one channel, 44100 Hz, not streamed. Only the name shows, since AudioSource here
    /// prints the clip's name.
    /// </summary>
    private static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 1, 1, 44100, false);
    }

    /// <summary>
    /// The fill image sits on the gauge's own object, so Gauge.Fill sets that image's fillAmount.
    /// </summary>
    private static Gauge MakeGauge(string name, Transform parent)
    {
        Gauge gauge = Add<Gauge>(name, parent);
        gauge.fillImage = gauge.gameObject.AddComponent<Image>();
        return gauge;
    }

    private static SkillPatternDisplay MakePatternDisplay(Transform parent, Image arrow, Image bullet, Sprite upArrow, Sprite downArrow)
    {
        SkillPatternDisplay display = Add<SkillPatternDisplay>("Pattern", parent);
        display.arrowPrefab = arrow.transform;
        display.bulletPrefab = bullet.transform;
        display.upArrow = upArrow;
        display.downArrow = downArrow;
        display.horizontalSpace = 4f;
        return display;
    }

    // The pattern is written with x for a beat held and . for a beat released
    private static Skill MakeSkill(string name, Element element, int mpCost, int power, string pattern, Projectile projectile)
    {
        Skill skill = ScriptableObject.CreateInstance<Skill>();
        skill.name = name;
        skill.element = element;
        skill.mpCost = mpCost;
        skill.power = power;
        // Each character becomes one state, and any character other than 'x' counts as released:
        // "x.x." gives held, released, held, released.
        skill.pattern = new SkillPattern(new List<bool>(System.Linq.Enumerable.Select(pattern, c => c == 'x')));
        skill.projectilePrefab = projectile;
        return skill;
    }

    /// <summary>
    /// Only the base stats are set. balanceBonus starts as six zeros, so maxHp and the other
    /// properties equal these values until EnemyBalancer changes them. Every entity gets the DEATH
    /// sound.
    /// </summary>
    public static EntityData MakeEntity(string name, int hp, int mp, int attack, int defense, int magic, int speed, params Skill[] skills)
    {
        EntityData data = ScriptableObject.CreateInstance<EntityData>();
        data.name = name;
        data.sprite = Blank(name);
        data._maxHp = hp;
        data._maxMp = mp;
        data._attack = attack;
        data._defense = defense;
        data._magic = magic;
        data._speed = speed;
        data.skills = new List<Skill>(skills);
        data.deathSound = SoundEffectManager.SoundEffect.DEATH;
        return data;
    }
}

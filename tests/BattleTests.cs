using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    private static List<Entity> Heroes()
    {
        return BattleScene.heroes.ConvertAll(d => new Entity(d));
    }

    private static List<Entity> Monsters()
    {
        return BattleScene.monsters.ConvertAll(d => new Entity(d));
    }

    // As the overworld would: the scene loaded and started, then StartBattle
    private static void StartBattle(List<Entity> players, List<Entity> computers)
    {
        Object.FindObjectOfType<MockBattleInstantiator>().enabled = false;
        Engine.Step();
        Object.FindObjectOfType<BattleSystem>().StartBattle(players, computers);
    }

    [Fact]
    public void BattleStartPlacesTheSidesOrdersTurnsBySpeedAndDropsTheFallen()
    {
        Play.Battle();
        List<Entity> players = Heroes();
        List<Entity> computers = Monsters();
        computers[1].hp = 0;
        StartBattle(players, computers);

        // 32 pixels a unit: 600 pixels high for 2 * 9.375 units
        foreach (Transform child in Object.FindObjectOfType<Canvas>().transform)
        {
            FighterStatsDisplay stats = child.GetComponent<FighterStatsDisplay>();
            if (stats != null)
            {
                Vector3 fighter = stats.fighter.transform.localPosition;
                bool player = players.Contains(stats.fighter.entity);
                Assert.Equal(player ? 3f : -3f, fighter.x);
                Assert.Equal((fighter.x + (player ? 1.5f : -1.5f)) * 32f, child.localPosition.x, 3);
                Assert.Equal(fighter.y * 32f, child.localPosition.y, 3);
            }
        }
        Assert.StartsWith("Slime was removed from battle", Play.output.ToString());
        Assert.False(Play.Fighter("Slime").gameObject.activeSelf);

        Play.Run("x xx.. x  x xx.. x");
        Assert.Contains("[music] battle theme", Play.output.ToString());
        Assert.Equal(new[] { "Bat", "Mage", "Goblin", "Knight", "Bat" }, Play.Casters());
    }

    [Theory]
    [InlineData("x x.x. x", "Mage used Fire on Goblin")]
    [InlineData("x x.x. ..... x", "Mage used Fire on Slime")]
    [InlineData("x xxxx ..... x", "Mage used Heal on Mage")]
    public void ThePatternPicksTheSkillAndTheCursorWalksTheTargetsOneABeat(string script, string action)
    {
        Play.Battle();
        Assert.Equal("The game asks for the button, but the input has run out.", Play.Run(script));
        Assert.Contains(action, Play.output.ToString());
    }

    [Theory]
    [InlineData("x ....", 20f)]
    [InlineData("x x.x.", 2f)]
    public void AMissedPatternPlaysActionMissAndEndsTheTurn(string script, float mp)
    {
        Play.Battle();
        Engine.Step();
        Play.Fighter("Mage").entity.mp = mp;
        Play.Run(script);
        Assert.Contains("[sound] action miss", Play.output.ToString());
        Assert.Equal(new[] { "Bat", "Goblin" }, Play.Casters());
        Assert.Equal(mp, Play.Fighter("Mage").entity.mp);
    }

    [Fact]
    public void TheTurnUIShowsTheFighterItsSkillsTheGaugeAndThePatternTapped()
    {
        Play.Battle();
        Engine.Step();
        Play.Fighter("Mage").entity.mp = 3;
        Play.Run("x x.");

        PlayerTurnUI ui = Object.FindObjectOfType<PlayerTurnUI>();
        Assert.Equal(1f, ui.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Mage", ui.nameLabel.text);
        Assert.Equal(new[] { "Slash", "Fire", "Heal", "Smash" }, ui.skillDisplayList.Select(d => d.nameLabel.text));
        Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f }, ui.skillDisplayList.Select(d => d.GetComponent<CanvasGroup>().alpha));
        Assert.Equal(13f / 16f, ui.castGauge.fillImage.fillAmount);
        List<Transform> pattern = ui.patternDisplay.transform.Cast<Transform>().ToList();
        Assert.Equal(4, pattern.Count);
        Assert.Equal(ui.patternDisplay.downArrow, pattern[0].GetComponent<Image>().sprite);
        Assert.Equal(ui.patternDisplay.upArrow, pattern[1].GetComponent<Image>().sprite);
        Assert.Equal("Bullet(Clone)", pattern[3].gameObject.name);
    }

    [Fact]
    public void TheComputerHealsTheMostHurtAllyAttacksAnEnemyAndPassesWhenItCannotPay()
    {
        Play.Battle();
        List<Entity> computers = new List<Entity> { Play.Make("Cleric", 10, 4, 20, 2), Play.Make("Imp", 20, 0, 6, 0), Play.Make("Ooze", 20, 0, 2, 0) };
        computers[1].hp = 18;
        computers[2].hp = 12;
        StartBattle(Heroes().Take(1).ToList(), computers);
        Play.Run("x xx.. x");

        Assert.Contains("Cleric used Heal on Ooze", Play.output.ToString());
        Assert.Contains("Imp used Bite on Knight", Play.output.ToString());
        Assert.Equal(new[] { "Cleric", "Imp", "Knight", "Ooze", "Imp" }, Play.Casters());
    }

    [Fact]
    public void ACastPaysAtOnceAndLandsOnImpactOrContact()
    {
        Play.Battle();
        new InputScript("x x.x. x  x xx.. x");
        Play.Until("Mage used Fire on Goblin for 12");
        Entity goblin = Play.Fighter("Goblin").entity;
        Assert.Equal(17f, Play.Fighter("Mage").entity.mp);
        Assert.Equal(14f, goblin.hp);
        Projectile spark = Object.FindObjectOfType<Projectile>();
        Assert.NotNull(spark);
        Play.Until("Goblin used");
        Assert.Equal(2f, goblin.hp);
        Assert.True(spark == null);

        Play.Until("Knight used Slash on Goblin for 9");
        Fighter knight = Play.Fighter("Knight");
        float start = knight.transform.localPosition.x;
        float hp = goblin.hp;
        Engine.Step();
        Assert.True(knight.transform.localPosition.x < start);
        Assert.Equal(hp, goblin.hp);
        Play.Until("Slime used");
        Assert.Equal(System.Math.Max(0f, hp - 9f), goblin.hp);
    }

    [Fact]
    public void AFallenFighterLeavesTheBattleAndEveryOtherStillGetsItsTurn()
    {
        Play.Battle();
        List<Entity> computers = Monsters().Take(2).ToList();
        computers.Add(Play.Make("Bat", 1, 0, 9, 0));
        StartBattle(Heroes(), computers);
        Play.Run("x xx.. ..... ..... x  x xx.. x");

        string output = Play.output.ToString();
        Assert.True(output.IndexOf("Mage used Slash on Bat") < output.IndexOf("Bat was removed from battle"));
        Assert.True(output.IndexOf("Bat was removed from battle") < output.IndexOf("[sound] death"));
        Assert.False(Play.Fighter("Bat").gameObject.activeSelf);
        Assert.Equal(new[] { "Bat", "Mage", "Goblin", "Knight", "Slime" }, Play.Casters());
    }

    [Fact]
    public void EntityHpStaysBetweenZeroAndMaximum()
    {
        Entity entity = new Entity(BattleScene.MakeEntity("Test", 10, 0, 1, 1, 1, 1));
        entity.ApplyDamage(Element.Heal, 5);
        Assert.Equal(10f, entity.hp);
        entity.ApplyDamage(Element.Physical, 25);
        Assert.Equal(0f, entity.hp);
    }

    [Fact]
    public void StatsDisplaysFollowHpAndMpAndEscapeQuits()
    {
        Play.Battle();
        Engine.Step();
        Entity knight = Play.Fighter("Knight").entity;
        knight.hp = 12;
        knight.mp = 4;
        Engine.Step();
        FighterStatsDisplay stats = Object.FindObjectOfType<Canvas>().transform.Cast<Transform>()
            .Select(t => t.GetComponent<FighterStatsDisplay>()).First(s => s != null && s.fighter.entity == knight);
        Assert.Equal("12", stats.healthLabel.text);
        Assert.Equal("4", stats.manaLabel.text);
        Assert.Equal(12f / 30f, stats.healthBar.fillImage.fillAmount);
        Assert.Equal(4f / 10f, stats.manaBar.fillImage.fillAmount);
        Assert.Equal("The game quit.", Play.Run("q"));
    }

    [Fact]
    public void PlayedAloneTheBattleClosesWhenASideIsEmpty()
    {
        Play.Battle();
        Object.FindObjectOfType<MockBattleInstantiator>().computerEntityData = BattleScene.monsters.Skip(2).ToList();
        Assert.StartsWith("The game has idled", Play.Run("x x.x. x"));
        Assert.Contains("Bat was removed from battle", Play.output.ToString());
        Assert.EndsWith("Overworld is not loaded.", Play.output.ToString().Trim());
    }

    [Fact]
    public void TheViewportStaysAtTheSetSizeWithAHeightOf64PixelsAUnit()
    {
        Play.Battle();
        Engine.Step();
        Camera camera = Camera.main;
        Assert.Equal(new Rect(0f, 0f, 800f, 600f), camera.pixelRect);
        Assert.Equal(600f / 64f, camera.orthographicSize);
        camera.pixelRect = new Rect(10f, 10f, 320f, 200f);
        Engine.Step();
        Assert.Equal(new Rect(0f, 0f, 800f, 600f), camera.pixelRect);
    }
}

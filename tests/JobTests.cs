/*
 * Drives whole game features end to end through the Game helpers. Each test starts with Load,
 * which runs two frames and, unless spawning, clears what fell and stops further drops. It then
 * acts through clicks, key presses or direct calls on scene singletons, advances time with Run or
 * Engine.Step, and asserts on scene objects, UI text and resources. Several expected totals below
 * work out from 25 starting scraps: funding system 2 right after Load leaves 0, and one robot
 * leaves 20.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of the game, on the scenes as example/ builds them.
/// </summary>
public class JobTests
{
    [Fact]
    public void MenuPlaysLogsOptionsAndQuits()
    {
        Game.Load("MenuScene");
        var menu = Object.FindObjectsOfType<Menu>()[0];
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Output is captured only around the Options call and restored before any assertion, so a
        // failing check cannot leave later code writing into this buffer.
        Console.SetOut(log);
        menu.OnClickOptionsButton();
        Console.SetOut(console);
        Assert.Equal("Not Implemented Yet", log.ToString().Trim());
        menu.OnClickQuitButton();
        Assert.True(Engine.quitRequested);
        // The quit flag is static engine state; clearing it keeps it from carrying into the Play
        // step and into later tests.
        Engine.quitRequested = false;
        menu.OnClickPlayButton();
        // The scene switch is only checked after a frame has run.
        Engine.Step(Game.Frame);
        Assert.Equal("PlayScene", Engine.scene);
        Assert.Single(Object.FindObjectsOfType<Player>());
    }

    [Fact]
    public void TheShipAtNoLifeEndsTheGameWhoseButtonGoesBackToTheMenu()
    {
        Game.Load();
        Player ship = Player.instance;
        // The ship window shows 50 health, so removing 49 leaves one life and the scene must stay;
        // the final point ends the game.
        ship.RemoveLife(49);
        Engine.Step(Game.Frame);
        Assert.Equal("PlayScene", Engine.scene);
        ship.RemoveLife(1);
        Engine.Step(Game.Frame);
        // A destroyed Unity object compares equal to null through the overloaded ==, which is why
        // == null is used rather than Assert.Null.
        Assert.True(ship == null);
        Assert.Equal("GameOverScene", Engine.scene);
        Object.FindObjectsOfType<GameOver>()[0].OnButtonClick();
        Engine.Step(Game.Frame);
        Assert.Equal("MenuScene", Engine.scene);
    }

    [Fact]
    public void TheTutorialPagesWithinItsTextsAndCloses()
    {
        Game.Load();
        var tutorial = Object.FindObjectsOfType<Tutorial>()[0];
        // Previous on the first page is expected to stay on text 0.
        tutorial.OnClickPreviousButton();
        Assert.Equal(tutorial.texts[0], Game.Text(tutorial.gameObject, "Description"));
        // Four Next clicks from page 0 are expected to stop on text 2 rather than run past it.
        for (int i = 0; i < 4; i++) tutorial.OnClickNextButton();
        Assert.Equal(tutorial.texts[2], Game.Text(tutorial.gameObject, "Description"));
        tutorial.OnClickPreviousButton();
        Assert.Equal(tutorial.texts[1], Game.Text(tutorial.gameObject, "Description"));
        tutorial.OnClickCloseButton();
        Assert.False(tutorial.gameObject.activeInHierarchy);
    }

    [Fact]
    public void EnergyIsSummedEverySecondAndADeficitCostsScrapsDownToZero()
    {
        Game.Load();
        Game.BuyRobot();
        // The expected 4/5 and 20 follow from five energy generated against the turret's one used,
        // and 25 scraps less the robot's 5.
        var turret = Game.Drop(ScrapManager.instance.Turret, 6, 6);
        Game.Run(1.1f);
        Assert.Equal("20", Game.Resources.var_scraps.GetComponent<Text>().text);
        Assert.Equal("4/5", Game.Resources.var_energy.GetComponent<Text>().text);
        Assert.Equal("1/1", Game.Resources.var_minions.GetComponent<Text>().text);
        // Raising usage to 7 makes the balance 5 - 7 = -2; with one scrap left the deficit takes
        // scraps to 0, and the next tick is expected to keep them at 0, not below.
        turret.GetComponent<EnergyTruc>().EnergyUsage = 7;
        Game.Resources.scraps = 1;
        Game.Run(1.1f);
        Assert.Equal(0, Game.Resources.scraps);
        Game.Run(1.1f);
        Assert.Equal("0", Game.Resources.var_scraps.GetComponent<Text>().text);
        Assert.Equal("-2/5", Game.Resources.var_energy.GetComponent<Text>().text);
    }

    [Fact]
    public void ClickingTheShipOpensItsWindowWhichRefreshesEverySecondUntilEscape()
    {
        Game.Load();
        var window = Player.instance.playerInterface;
        Game.Click(Player.instance.gameObject);
        Game.Run(0.1f);
        Assert.True(window.activeInHierarchy);
        Assert.Equal("Buy robot (5 scraps)", Game.Text(window, "RobotButton/Text"));
        Assert.True(Game.Interactable(window, "RobotButton"));
        Assert.Equal("Generator: create energy\nBuild: 0/100 scraps.", Game.Text(window, "GeneratorButton/Text"));
        Assert.Equal("Health 50/50", Game.Text(window, "HealthText"));
        // Four scraps is one short of the 5-scrap robot, and the button only changes on the
        // window's once-a-second refresh, hence the 1.1 s run.
        Game.Resources.scraps = 4;
        Game.Run(1.1f);
        Assert.False(Game.Interactable(window, "RobotButton"));
        Game.Press(KeyCode.Escape);
        Assert.False(window.activeInHierarchy);
    }

    [Fact]
    public void RobotsCostFiveFiveTenTwentyAndDropNearTheOrigin()
    {
        Game.Load();
        // 100 covers all four purchases, 5 + 5 + 10 + 20 = 40; each price is read before buying
        // because it depends on how many robots exist.
        Game.Resources.scraps = 100;
        foreach (int price in new[] { 5, 5, 10, 20 })
        {
            Assert.Equal(price, RobotManager.instance.GetRobotCost());
            int before = Game.Resources.scraps;
            Game.BuyRobot();
            Assert.Equal(before - price, Game.Resources.scraps);
        }
        var robots = Object.FindObjectsOfType<Robot>();
        Assert.Equal(4, robots.Length);
        // Every robot is expected within 3 of the origin horizontally and no higher than 2.
        Assert.All(robots, r => Assert.True(Game.DistanceXZ(r.transform.position, Vector3.zero) < 3 && r.transform.position.y <= 2));
    }

    [Fact]
    public void FundingPaysWhatScrapsAllowUpToTheNeedAndScrappingRefundsEightyPercent()
    {
        Game.Load();
        List<int> levels = Player.instance.buildLevels;
        // With 25 scraps, system 2 takes all 25 toward its need and leaves 0.
        Game.Window.UpgradeClicked(2);
        Assert.Equal(25, levels[2]);
        Assert.Equal(0, Game.Resources.scraps);
        Game.Resources.scraps = 14;
        Game.Window.UpgradeClicked(3);
        // Fourteen scraps fund system 3 to 14; scrapping resets it and refunds 80 percent, 14 *
        // 0.8 = 11.2, truncated to 11.
        Game.Window.ScrapClicked(3);
        Assert.Equal(0, levels[3]);
        Assert.Equal(11, Game.Resources.scraps);
        Game.Resources.scraps = 200;
        // System 2 at 25 of 100 needs 75 more, so 200 pays 75 and leaves 125.
        Game.Window.UpgradeClicked(2);
        Assert.Equal(100, levels[2]);
        Assert.Equal(125, Game.Resources.scraps);
    }

    [Fact]
    public void CompleteSystemsMakeEightEnergyRecycleTheSpareAndLaterHeal()
    {
        Game.Load();
        Game.Resources.scraps = 1000;
        // Systems 0, 2 and 3 are completed with the 1000 scraps; the test expects 8 energy from
        // the ship with them.
        foreach (int system in new[] { 0, 2, 3 }) Game.Window.UpgradeClicked(system);
        var turret = Game.Drop(ScrapManager.instance.Turret, 6, 6);
        var ally = turret.GetComponent<Ally_Behaviour>();
        // Both lives start at 5 so healing shows; only the Ally_Behaviour life is expected to
        // rise, while the EnergyTruc life stays 5.
        ally.Life = turret.GetComponent<EnergyTruc>().Life = 5;
        Game.Run(4);
        Assert.Equal(8, Player.instance.GetComponent<EnergyTruc>().EnergyGeneration);
        var gains = new List<int>();
        // 200 frames of 0.05 s cover 10 s; each frame's change in scraps is recorded, so every
        // recycle tick shows up as one gain.
        for (int frame = 0; frame < 200; frame++)
        {
            int before = Game.Resources.scraps;
            Engine.Step(Game.Frame);
            if (Game.Resources.scraps != before) gains.Add(Game.Resources.scraps - before);
        }
        // Spare energy 8 - 1 = 7 gives 7 / 3 = 2 scraps a tick.
        Assert.True(gains.Count >= 4);
        Assert.All(gains, gain => Assert.Equal(2, gain));
        // No healing is expected within those first 14 s.
        Assert.Equal(5, ally.Life);
        Game.Run(6);
        Assert.True(ally.Life > 5);
        Assert.Equal(5, turret.GetComponent<EnergyTruc>().Life);
    }

    [Fact]
    public void ObjectsFallFromHighAwayFromTheShipAndLandWithACrash()
    {
        Game.Load(spawning: true);
        var fallen = Object.FindObjectsOfType<ScrapsSounds>().Single().gameObject;
        Assert.True(fallen.transform.position.y > 15);
        Game.Run(3);
        // The landed height is compared to 0 with 3 decimal places of precision.
        Assert.Equal(0, fallen.transform.position.y, 3);
        Assert.True(Game.DistanceXZ(fallen.transform.position, Vector3.zero) > 7);
        Assert.Equal(RigidbodyConstraints.FreezeAll, fallen.GetComponent<Rigidbody>().constraints);
        var source = fallen.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Same(fallen.GetComponent<ScrapsSounds>().crashSound, source.clip);
    }

    [Fact]
    public void ClickingAWreckOpensTheActionPanelTowardTheCentreUntilEscape()
    {
        Game.Load();
        var wreck = Game.Drop(ScrapManager.instance.FullScrap, 6, 6);
        // A full wreck at (6, 6) is expected to offer repair for 6 and scrap for 4, with the panel
        // pivoting on its (1, 1) corner.
        Game.Click(wreck);
        Assert.True(Game.Panel.activeInHierarchy);
        Assert.Equal("Turret wreck", Game.Text(Game.Panel, "Name"));
        Assert.Equal("Repair for 6 scraps.", Game.Text(Game.Panel, "LeftPanel/Text"));
        Assert.Equal("Scrap for 4 scraps.", Game.Text(Game.Panel, "RightPanel/Text"));
        var rect = Game.Panel.GetComponent<RectTransform>();
        Assert.Equal((1f, 1f), (rect.pivot.x, rect.pivot.y));
        Assert.Same(wreck, ScrapManager.instance.selectedScrap);
        Game.Press(KeyCode.Escape);
        Assert.False(Game.Panel.activeInHierarchy);
    }

    [Fact]
    public void ARobotRepairsAWreckIntoATurretForAScrapATickThenGoesBack()
    {
        Game.Load();
        var wreck = Game.Drop(ScrapManager.instance.FullScrap, 6, 6);
        var robot = Game.BuyRobot();
        Game.Click(wreck);
        ScrapManager.instance.OnLeftButtonClick();
        // Run stops as soon as the wreck is destroyed; 20 s is only a ceiling.
        Game.Run(20, () => wreck == null);
        Assert.True(wreck == null);
        // 25 less 5 for the robot less 6 for the repair leaves 14.
        Assert.Equal(14, Game.Resources.scraps);
        var turret = Object.FindObjectsOfType<Ally_Behaviour>().Single();
        Assert.True(Game.DistanceXZ(turret.transform.position, new Vector3(6, 0, 6)) < 0.01f);
        Assert.Empty(RobotManager.instance.tasks);
        Game.Run(8);
        Assert.True(Game.DistanceXZ(robot.transform.position, Vector3.zero) < 0.5f);
    }

    [Fact]
    public void TheCrosshairMovesAMachineToTheClickedPoint()
    {
        Game.Load();
        var turret = Game.Drop(ScrapManager.instance.Turret, 6, 6);
        Game.BuyRobot();
        // Move clicks the turret, chooses Move, aims the crosshair at (10, 0, 6) and clicks, which
        // is expected to remove the crosshair and queue one Move task.
        Game.Move(turret, new Vector3(10, 0, 6));
        Assert.Empty(Object.FindObjectsOfType<Crosshair>());
        Assert.Equal(Task.TaskType.Move, RobotManager.instance.tasks.Single().task);
        Game.Run(30, () => RobotManager.instance.tasks.Count == 0);
        Assert.Empty(RobotManager.instance.tasks);
        Assert.True(Game.DistanceXZ(turret.transform.position, new Vector3(10, 0, 6)) < 0.5f);
    }

    [Fact]
    public void AbortingARobotsTaskFreesEveryRobotOnIt()
    {
        Game.Load();
        // A generator needs two robots to move, so both bought robots join the task.
        var generator = Game.Drop(ScrapManager.instance.Generator, 10, 0);
        var robots = new[] { Game.BuyRobot(), Game.BuyRobot() };
        Game.Move(generator, new Vector3(10, 0, 5));
        // Running until the first robot is more than 4 from the origin ensures both robots have
        // left with the task.
        Game.Run(10, () => Game.DistanceXZ(robots[0].transform.position, Vector3.zero) > 4);
        Assert.All(robots, r => Assert.NotNull(r.currentTask));
        Game.Click(robots[0].gameObject);
        Assert.Equal("RepairBot (10/10 hp)", Game.Text(Game.Panel, "Name"));
        Assert.Equal("Abort task", Game.Text(Game.Panel, "LeftPanel/Button/Text"));
        // Aborting from one robot's panel is expected to empty the queue and clear currentTask on
        // both robots.
        ScrapManager.instance.OnLeftButtonClick();
        Assert.Empty(RobotManager.instance.tasks);
        Assert.All(robots, r => Assert.Null(r.currentTask));
    }

    [Fact]
    public void ATurretShootsAnEnemyDeadAndItLeavesItsWreck()
    {
        Game.Load();
        var turret = Game.Drop(ScrapManager.instance.Turret, 6, 6);
        var enemy = Game.Drop(ScrapManager.instance.Enemy, 6, 12);
        float dropped = Time.time;
        Game.Run(20, () => enemy == null);
        Assert.True(enemy == null);
        // Seen within 2 s, then shot every 1.5 s: the third shot kills it within 6 s.
        Assert.True(Time.time - dropped < 6);
        // The turret is expected to have taken at least one hit before the kill.
        Assert.True(turret.GetComponent<Ally_Behaviour>().Life < 10);
        var wreck = Object.FindObjectsOfType<Scrap>().Single();
        Assert.Equal("Scrap pile", wreck.name);
        Assert.True(Game.DistanceXZ(wreck.transform.position, new Vector3(6, 0, 12)) < 1);

        // Out of the turret's view, an enemy hits the generator at 2, 3.5 and 5 s.
        var generator = Game.Drop(ScrapManager.instance.Generator, -6, -6);
        // This enemy lands 4 from the generator at (-6, -6).
        Game.Drop(ScrapManager.instance.Enemy, -6, -10);
        Game.Run(6.3f);
        // The generator's 10 lives less three hits leave 7; 6.3 s includes the hit at 5 s but
        // stops before a fourth at 6.5 s.
        Assert.Equal(7, generator.GetComponent<EnergyTruc>().Life);
    }
}

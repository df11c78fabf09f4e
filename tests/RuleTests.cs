/*
 * Checks the rules that the end-to-end jobs rest on: unlocking and winning, spawn timing and
 * placement, what the action panel offers per kind, which window takes a click, scrapping and
 * repair payouts, how many robots moving needs, bullet damage and enemy targeting. Each test loads
 * a fresh scene, then sets scraps or drops prefabs directly to reach its case before advancing
 * time with Run or single frames. Some tests cover two cases in one pass by looping over inputs or
 * by continuing on the same scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void TheFuselageUnlocksOnlyWithTheOtherFourCompleteAndCompletingItWins()
    {
        Game.Load();
        var window = Player.instance.playerInterface;
        Game.Resources.scraps = 10000;
        // Systems 0 to 2 are completed from 10000 scraps, yet the fuselage stays locked with its
        // explanation.
        for (int system = 0; system < 3; system++) Game.Window.UpgradeClicked(system);
        Assert.False(Game.Interactable(window, "FuselageButton"));
        Assert.Equal("Fuselage: allows you to fly\nUnlock all other systems to build it", Game.Text(window, "FuselageButton/Text"));
        // Completing system 3 makes the other four complete, which unlocks the fuselage.
        Game.Window.UpgradeClicked(3);
        Assert.True(Game.Interactable(window, "FuselageButton"));
        Assert.False(Game.Interactable(window, "RecyclerButton"));
        Game.Window.UpgradeClicked(4);
        // Completing the fuselage, system 4, is expected to switch to the win scene on the next
        // frame.
        Engine.Step(Game.Frame);
        Assert.Equal("WinScene", Engine.scene);
    }

    [Fact]
    public void TheSpawnPoolOpensInPhasesAfterTheFirstTurretAndNothingFallsNearTheShip()
    {
        Game.Load(spawning: true);
        var spawner = ScrapManager.instance;
        var seen = new HashSet<GameObject>();
        // 6000 frames of 0.05 s make 300 s, past every phase threshold of 30, 45 and 60 s after
        // the first turret.
        for (int frame = 0; frame < 6000; frame++)
        {
            foreach (var sound in Object.FindObjectsOfType<ScrapsSounds>())
            {
                Vector3 p = sound.transform.position;
                // What the spawner drops starts at height 16; an enemy's wreck starts low.
                if (p.y < 15 || !seen.Add(sound.gameObject)) continue;
                // TimeStart of -1 means no turret has fallen yet; sinceTurret is then -1, so any
                // phased kind seen before the first turret fails its check.
                float sinceTurret = spawner.TimeStart == -1 ? -1 : Time.time - spawner.TimeStart;
                string name = sound.gameObject.name;
                if (name == "FlyingEnemy")
                {
                    // Flyers must start at x = -maxCoord, and the continue exempts them from the
                    // distance check below.
                    Assert.True(sinceTurret > 60);
                    Assert.Equal(-spawner.maxCoord, p.x);
                    continue;
                }
                if (name == "Enemy") Assert.True(sinceTurret > 30);
                // Names ending in Scrap cover both FullScrap and LittleScrap.
                if (name.EndsWith("Scrap")) Assert.True(sinceTurret > 45);
                Assert.True(Game.DistanceXZ(p, Vector3.zero) > 7);
            }
            Engine.Step(Game.Frame);
        }
        // The six distinct names, sorted, show that every kind fell within the 300 s.
        Assert.Equal(new[] { "Enemy", "FlyingEnemy", "FullScrap", "Generator", "LittleScrap", "Turret" }, seen.Select(g => g.name).Distinct().OrderBy(n => n));
    }

    [Fact]
    public void ThePanelOffersWhatEachKindCanDo()
    {
        Game.Load();
        // A little pile is expected to offer no repair and a disabled repair button.
        Game.Click(Game.Drop(ScrapManager.instance.LittleScrap, 6, 6));
        Assert.Equal("Can't repair..", Game.Text(Game.Panel, "LeftPanel/Text"));
        Assert.False(Game.Interactable(Game.Panel, "LeftPanel/Button"));
        // A generator is expected to show its 10 lives, a Move that needs 2 robots, and scrapping
        // for 8.
        Game.Click(Game.Drop(ScrapManager.instance.Generator, -6, 6));
        Assert.Equal("Generator (10 hp)", Game.Text(Game.Panel, "Name"));
        Assert.Equal("Move", Game.Text(Game.Panel, "LeftPanel/Button/Text"));
        Assert.Equal("Move object with 2 robots.", Game.Text(Game.Panel, "LeftPanel/Text"));
        Assert.Equal("Scrap for 8", Game.Text(Game.Panel, "RightPanel/Text"));
    }

    [Fact]
    public void AClickIsIgnoredWhileTheOtherWindowIsOpen()
    {
        Game.Load();
        var wreck = Game.Drop(ScrapManager.instance.FullScrap, 6, 6);
        var window = Player.instance.playerInterface;
        Game.Click(Player.instance.gameObject);
        // With the ship window open, clicking the wreck must not open the panel; after Escape it
        // must, and then a click on the ship must not open its window.
        Game.Click(wreck);
        Assert.False(Game.Panel.activeInHierarchy);
        Game.Press(KeyCode.Escape);
        Game.Click(wreck);
        Assert.True(Game.Panel.activeInHierarchy);
        Game.Click(Player.instance.gameObject);
        Assert.False(window.activeInHierarchy);
    }

    [Fact]
    public void ScrappingAWreckPaysATickAndAMachineItsValueAfterAsManySeconds()
    {
        Game.Load();
        // 25 less 5 for the robot, plus 5 from scrapping the pile, gives the expected 25.
        var pile = Game.Drop(ScrapManager.instance.LittleScrap, 6, 6);
        Game.BuyRobot();
        Game.Click(pile);
        ScrapManager.instance.OnRightButtonClick();
        Game.Run(20, () => pile == null);
        Assert.True(pile == null);
        Assert.Equal(25, Game.Resources.scraps);

        var generator = Game.Drop(ScrapManager.instance.Generator, -6, 6);
        Game.Click(generator);
        ScrapManager.instance.OnRightButtonClick();
        // Timing starts when the robot is within 2 of the generator, so walking time is left out.
        Game.Run(20, () => Game.DistanceXZ(Object.FindObjectsOfType<Robot>()[0].transform.position, generator.transform.position) < 2);
        float arrival = Time.time;
        Game.Run(30, () => generator == null);
        // The generator's value of 8 is paid only after more than 8 s, giving 25 + 8 = 33.
        Assert.True(Time.time - arrival > 8);
        Assert.Equal(33, Game.Resources.scraps);
    }

    [Fact]
    public void RepairStopsAtTheLastScrap()
    {
        Game.Load();
        var wreck = Game.Drop(ScrapManager.instance.FullScrap, 6, 6);
        Game.BuyRobot();
        Game.Resources.scraps = 3;
        Game.Click(wreck);
        ScrapManager.instance.OnLeftButtonClick();
        Game.Run(20);
        // Of the 3 scraps two are spent and one is kept, the wreck stays at repairStatus 6, and
        // the task stays queued.
        Assert.Equal(1, Game.Resources.scraps);
        Assert.Equal(6, wreck.GetComponent<Scrap>().repairStatus);
        Assert.Single(RobotManager.instance.tasks);
    }

    [Fact]
    public void TheCrosshairFollowsTheMouseEscapeDropsItAndAHeavyMachineWaitsForAllItsRobots()
    {
        Game.Load();
        var generator = Game.Drop(ScrapManager.instance.Generator, 6, 6);
        Game.Click(generator);
        ScrapManager.instance.OnLeftButtonClick();
        // The crosshair follows the mouse while frames run.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(10, 0, 6));
        Game.Run(0.2f);
        // The camera is 40 above the ground, so the marker is scaled by 2 and offset by -1.
        Vector3 marker = Object.FindObjectsOfType<Crosshair>().Single().transform.position;
        Assert.Equal((9f, 0.2f, 5f), (marker.x, marker.y, marker.z));
        // Escape removes the crosshair without queuing a task.
        Game.Press(KeyCode.Escape);
        Assert.Empty(Object.FindObjectsOfType<Crosshair>());
        Assert.Empty(RobotManager.instance.tasks);

        Game.BuyRobot();
        // With only one robot, the generator must not move in 15 s.
        Game.Move(generator, new Vector3(10, 0, 6));
        Game.Run(15);
        Assert.Equal(6, generator.transform.position.x, 3);
        // A second robot completes the pair and lets the queued move go on.
        Game.BuyRobot();
        Game.Run(30, () => RobotManager.instance.tasks.Count == 0);
        Assert.True(Game.DistanceXZ(generator.transform.position, new Vector3(10, 0, 6)) < 0.5f);
    }

    [Fact]
    public void BulletsDamageTheFirstMatchingPartInWholeLivesAndGoWithTheirTarget()
    {
        Game.Load();
        var turret = Game.Drop(ScrapManager.instance.Turret, 6, 6);
        var bullet = Object.Instantiate(Bullet.prefab, turret.transform.position, Quaternion.identity).GetComponent<Bullet>();
        bullet.target = turret;
        // Damage 1.9 removes one whole life, 10 to 9, from the Ally_Behaviour only; the EnergyTruc
        // life stays 10.
        bullet.Damage = 1.9f;
        Game.Run(0.1f);
        Assert.Equal(9, turret.GetComponent<Ally_Behaviour>().Life);
        Assert.Equal(10, turret.GetComponent<EnergyTruc>().Life);

        var enemy = Game.Drop(ScrapManager.instance.Enemy, -10, -10);
        foreach (float x in new[] { 10f, 12f })
        {
            Object.Instantiate(Bullet.prefab, new Vector3(x, 0, 10), Quaternion.identity).GetComponent<Bullet>().target = enemy;
        }
        // Killing the enemy in one frame must also destroy both bullets aimed at it.
        enemy.GetComponent<Enemy_Behaviour>().RemoveLife(6);
        Engine.Step(Game.Frame);
        Assert.True(enemy == null);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
    }

    [Fact]
    public void EnemiesWaitThenLockTheNearestStructureWithAnAlertOnceTheRadarIsBuiltAndFlyersKeepHeightFour()
    {
        Game.Load();
        // Each enemy lands at (14, 10), 4 from this generator.
        var generator = Game.Drop(ScrapManager.instance.Generator, 10, 10);
        foreach (bool radar in new[] { false, true })
        {
            if (radar)
            {
                Game.Resources.scraps = 100;
                // The second pass builds system 1, the one this test treats as the radar, from 100
                // scraps.
                Game.Window.UpgradeClicked(1);
            }
            var enemy = Game.Drop(ScrapManager.instance.Enemy, 14, 10).GetComponent<Enemy_Behaviour>();
            // The sound is stopped first so isPlaying later reflects only the alert.
            enemy.GetComponent<AudioSource>().Stop();
            // No target after 1.5 s, a locked target by 2.5 s.
            Game.Run(1.5f);
            Assert.True(enemy.target == null);
            Game.Run(1);
            Assert.Same(generator, enemy.target);
            Assert.Equal(radar, enemy.GetComponent<AudioSource>().isPlaying);
        }
        // A flyer from (-15, 16, 0) must be at height 4 and further along +x after 3 s.
        var flyer = Object.Instantiate(ScrapManager.instance.FlyingEnemy, new Vector3(-15, 16, 0), Quaternion.identity);
        Game.Run(3);
        Assert.Equal(4, flyer.transform.position.y);
        Assert.True(flyer.transform.position.x > -15);
    }
}

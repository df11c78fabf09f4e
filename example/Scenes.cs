/*
 * Builds each scene the game scripts ask for by name, wiring scripts, colliders, UI trees and
 * prefabs together in code. Start seeds the random numbers and installs Load as the engine's scene
 * loader, so every later scene change, including one asked for by a script, comes back through
 * Load. The play scene is a ground box, a top-down camera, inactive ship and action windows, the
 * ship with its Player, the HUD texts, a robot manager, a scrap spawner holding falling prefabs,
 * and the tutorial. Prefabs are taken out of the scene, so only their Instantiate copies run and
 * can be found.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the scenes that the scripts load by name from objects with the scripts
/// of src/. Art and sound are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Sets the loader and the seed, then loads the first scene.
    /// </summary>
    public static void Start(string scene, int seed = 1)
    {
        Random.InitState(seed);
        // Set before LoadScene, which hands the name straight to this loader.
        Engine.sceneLoader = Load;
        Engine.LoadScene(scene);
    }

    static void Load(string scene)
    {
        // Any other name builds nothing, leaving an empty scene.
        if (scene == "MenuScene") new GameObject("Menu").AddComponent<Menu>();
        else if (scene == "GameOverScene") new GameObject("GameOver").AddComponent<GameOver>();
        else if (scene == "PlayScene") BuildPlayScene();
    }

    static void BuildPlayScene()
    {
        var ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0, -1, 0);
        // The box spans y -1 to 0, so its top at y = 0 is the floor falling bodies settle on, 100
        // units each way from the middle.
        AddBox(ground, new Vector3(200, 1, 200));
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 40, 0);

        var window = new GameObject("PlayerWindow", null, true);
        window.AddComponent<PlayerWindow>();
        AddButton(window, "RobotButton");
        foreach (string system in new[] { "ShieldButton", "RadarButton", "GeneratorButton", "RecyclerButton" })
        {
            AddButton(AddButton(window, system), "Button");
        }
        AddButton(window, "FuselageButton");
        AddText(window, "HealthText");
        // Inactive together with all its children: no updates and no searches find it until a
        // script turns it on.
        window.SetActive(false);

        var ship = new GameObject("Ship") { tag = "EnergyTruc" };
        AddBox(ship, new Vector3(3, 2, 3));
        var player = ship.AddComponent<Player>();
        player.Life = 50;
        player.playerInterface = window;
        AddEnergy(ship, 5, 0, 50);

        var hud = new GameObject("HUD");
        var resources = hud.AddComponent<Resources_Handling>();
        resources.var_scraps = AddText(hud, "Scraps").gameObject;
        resources.var_energy = AddText(hud, "Energy").gameObject;
        resources.var_minions = AddText(hud, "Robots").gameObject;

        // A prefab: kept out of the scene, so only copies made from it are live.
        var robot = AddBody("Robot", "EnergyTruc", 0.6f);
        var bot = robot.AddComponent<Robot>();
        bot.Life = bot.MaxLife = 10;
        bot.maxSpeed = 3;
        bot.acceleration = 2;
        var bullet = Engine.Prefab(new GameObject("Bullet") { tag = "Bullet" });
        bullet.AddComponent<Bullet>();
        var robots = new GameObject("RobotManager").AddComponent<RobotManager>();
        robots.robotPrefab = robot;
        robots.bulletPrefab = bullet;

        var panel = new GameObject("ActionPanel", null, true);
        AddText(panel, "Name");
        foreach (string side in new[] { "LeftPanel", "RightPanel" })
        {
            var half = new GameObject(side, panel.transform);
            AddText(half, "Text");
            AddButton(half, "Button");
        }
        panel.SetActive(false);

        // The generator and turret are prefabs too; the spawner and FullScrap hold them.
        var generator = AddFalling("Generator", "EnergyTruc", 1.5f);
        AddMachine(generator, "Generator", 2, 8);
        AddEnergy(generator, 4, 0, 10);
        var turret = AddFalling("Turret", "EnergyTruc", 1);
        AddMachine(turret, "Turret", 1, 5);
        var ally = turret.AddComponent<Ally_Behaviour>();
        ally.Life = ally.MaxLife = 10;
        ally.ViewRange = 12;
        ally.Range = 8;
        ally.damage = 2;
        AddEnergy(turret, 0, 1, 10);
        var spawner = new GameObject("ScrapManager").AddComponent<ScrapManager>();
        spawner.maxCoord = 15;
        spawner.scrapInterface = panel;
        spawner.crosshair = Engine.Prefab(new GameObject("Crosshair"));
        spawner.crosshair.AddComponent<Crosshair>();
        spawner.Generator = generator;
        spawner.Turret = turret;
        // The larger wreck gets the turret prefab as repaired and a repair cost of 10; the pile
        // gets none and 0.
        spawner.FullScrap = AddWreck("FullScrap", "Turret wreck", turret, 10, 4);
        spawner.LittleScrap = AddWreck("LittleScrap", "Scrap pile", null, 0, 5);
        spawner.Enemy = AddEnemy("Enemy", false, spawner.LittleScrap);
        spawner.FlyingEnemy = AddEnemy("FlyingEnemy", true, spawner.LittleScrap);

        var tutorial = new GameObject("Tutorial", null, true);
        var pages = tutorial.AddComponent<Tutorial>();
        pages.texts.AddRange(new[] {
            "Your ship crashed. Click it to buy robots and fund its systems.",
            "Click what falls from the sky to repair, scrap or move it.",
            "Build the fuselage to fly away."
        });
        // Description starts on the first page, so text shows before any tutorial button is
        // pressed.
        AddText(tutorial, "Description").text = pages.texts[0];
    }

    static Text AddText(GameObject parent, string name) => new GameObject(name, parent.transform).AddComponent<Text>();

    static GameObject AddButton(GameObject parent, string name)
    {
        var button = new GameObject(name, parent.transform);
        button.AddComponent<Button>();
        AddText(button, "Text");
        return button;
    }

    /// <summary>
    /// A box of the given size standing on the object's position.
    /// </summary>
    static void AddBox(GameObject obj, Vector3 size)
    {
        var box = obj.AddComponent<BoxCollider>();
        box.size = size;
        // Raising the centre by half the height puts the box bottom at the object's y: the 3x2x3
        // ship at y = 0 fills y 0 to 2.
        box.center = new Vector3(0, size.y / 2, 0);
    }

    static GameObject AddBody(string name, string tag, float size)
    {
        var body = Engine.Prefab(new GameObject(name) { tag = tag });
        // The body starts with no constraints, so the engine makes it fall.
        body.AddComponent<Rigidbody>();
        AddBox(body, Vector3.one * size);
        return body;
    }

    /// <summary>
    /// What falls from the sky: a body with the crash sound.
    /// </summary>
    static GameObject AddFalling(string name, string tag, float size)
    {
        var body = AddBody(name, tag, size);
        body.AddComponent<AudioSource>();
        body.AddComponent<ScrapsSounds>().crashSound = new AudioClip { name = "Crash" };
        return body;
    }

    static void AddMachine(GameObject obj, string name, int weight, int scrapValue)
    {
        var machine = obj.AddComponent<WorkingThing>();
        machine.Name = name;
        machine.Weight = weight;
        machine.ScrapValue = scrapValue;
    }

    static void AddEnergy(GameObject obj, int generation, int usage, int life)
    {
        var energy = obj.AddComponent<EnergyTruc>();
        energy.EnergyGeneration = generation;
        energy.EnergyUsage = usage;
        energy.Life = energy.MaxLife = life;
    }

    static GameObject AddWreck(string name, string title, GameObject repaired, int repairCost, int repairStatus)
    {
        var obj = AddFalling(name, "Untagged", 1);
        var wreck = obj.AddComponent<Scrap>();
        // This sets the Scrap component's name; the object keeps its prefab name.
        wreck.name = title;
        wreck.repaired = repaired;
        wreck.totalRepairCost = repairCost;
        wreck.repairStatus = repairStatus;
        return obj;
    }

    static GameObject AddEnemy(string name, bool flying, GameObject dead)
    {
        var obj = AddFalling(name, "Enemy", 1);
        var enemy = obj.AddComponent<Enemy_Behaviour>();
        enemy.Life = 6;
        enemy.ViewRange = 25;
        enemy.Range = 6;
        enemy.damage = 1;
        // Flying enemies get speed 2 and ground ones 1; both leave the little scrap pile as dead.
        enemy.Speed = flying ? 2 : 1;
        enemy.Flying = flying;
        enemy.dead = dead;
        return obj;
    }
}

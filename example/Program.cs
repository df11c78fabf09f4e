using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays the game from the menu as a player would, through the stand-in's mouse and
/// keys and the handlers that the scenes' buttons call, and prints what the player would see.
/// </summary>
static class Program
{
    const float FrameTime = 0.05f;
    /// <summary>
    /// Game time of the next HUD report; it starts at 0, so the first frame that finds a
    /// Resources_Handling prints, and it carries over between Play calls.
    /// </summary>
    static float nextReport;

    static void Main()
    {
        Scenes.Start("MenuScene");
        Console.WriteLine("== MenuScene ==");
        // += keeps the Scenes loader in the delegate and adds the heading after it, so later loads
        // still build their scene; the menu heading is printed by hand because that scene loaded
        // before this handler was added.
        Engine.sceneLoader += name => Console.WriteLine($"== {name} ==");
        var menu = Object.FindObjectsOfType<Menu>()[0];
        menu.OnClickOptionsButton();
        menu.OnClickPlayButton();
        Play(0.1f);

        var tutorial = Object.FindObjectsOfType<Tutorial>()[0];
        foreach (Action page in new Action[] { tutorial.OnClickNextButton, tutorial.OnClickNextButton, tutorial.OnClickNextButton, tutorial.OnClickPreviousButton })
        {
            page();
            Console.WriteLine($"Tutorial: {tutorial.transform.Find("Description").GetComponent<Text>().text}");
        }
        tutorial.OnClickCloseButton();

        var window = Player.instance.playerInterface;
        var shipWindow = window.GetComponent<PlayerWindow>();
        ClickOn(Player.instance.gameObject);
        Play(FrameTime);
        Show(window.transform, "Ship window");
        Press(window.transform.Find("RobotButton"), shipWindow.RobotClicked);
        Press(window.transform.Find("RobotButton"), shipWindow.RobotClicked);
        Press(window.transform.Find("GeneratorButton"), () => shipWindow.UpgradeClicked(2));
        Show(window.transform, "Ship window");
        // The key is held only until the end of the next frame, so the Play after it is what
        // delivers it.
        Input.PressKey(KeyCode.Escape);
        Play(FrameTime);
        Console.WriteLine($"Ship window open: {window.activeInHierarchy}");

        var panel = ScrapManager.instance.scrapInterface;
        var leftButton = panel.transform.Find("LeftPanel").Find("Button");
        var rightButton = panel.transform.Find("RightPanel").Find("Button");
        Play(60, () => Landed<WorkingThing>() != null);
        var machine = Landed<WorkingThing>();
        ClickOn(machine.gameObject);
        Show(panel.transform, "Action panel");
        Input.PressKey(KeyCode.Escape);
        Play(FrameTime);
        Console.WriteLine($"Action panel open: {panel.activeInHierarchy}");
        ClickOn(machine.gameObject);
        Press(leftButton, ScrapManager.instance.OnLeftButtonClick);
        // Three units along x toward the middle: a machine at x = 5 gives x = 2, and one at x = -1
        // also gives x = 2.
        Vector3 destination = machine.transform.position + new Vector3(machine.transform.position.x > 0 ? -3 : 3, 0, 0);
        Input.mousePosition = Camera.main.WorldToScreenPoint(destination);
        Play(0.5f);
        Input.Click();
        Play(FrameTime);
        Play(60, () => RobotManager.instance.tasks.Count == 0);
        Console.WriteLine($"{machine.Name} moved to {machine.transform.position}; the crosshair was clicked at {destination}");

        Play(300, () => Landed<Scrap>() != null);
        var wreck = Landed<Scrap>();
        ClickOn(wreck.gameObject);
        Show(panel.transform, "Action panel");
        Press(rightButton, ScrapManager.instance.OnRightButtonClick);
        Play(FrameTime);
        var robot = RobotManager.instance.tasks[0].robotsAssigned[0];
        // Waits until the robot is more than 3 units from the origin on the ground plane, with
        // height ignored: at (2, 0.4, 2.5) the distance is about 3.2, so the wait ends.
        Play(10, () => new Vector3(robot.transform.position.x, 0, robot.transform.position.z).magnitude > 3);
        ClickOn(robot.gameObject);
        Show(panel.transform, "Action panel");
        Press(leftButton, ScrapManager.instance.OnLeftButtonClick);
        Console.WriteLine($"Tasks after the abort: {RobotManager.instance.tasks.Count}");
        ClickOn(wreck.gameObject);
        // Repaired where it can be, else scrapped.
        bool repairable = leftButton.GetComponent<Button>().interactable;
        Press(repairable ? leftButton : rightButton, repairable ? ScrapManager.instance.OnLeftButtonClick : ScrapManager.instance.OnRightButtonClick);
        Play(60, () => wreck == null);
        Console.WriteLine($"{wreck.name} is gone; machines: {Object.FindObjectsOfType<WorkingThing>().Length}");

        Play(600, () => Engine.scene != "PlayScene");
        if (Engine.scene == "GameOverScene")
        {
            Object.FindObjectsOfType<GameOver>()[0].OnButtonClick();
            Play(FrameTime);
            Object.FindObjectsOfType<Menu>()[0].OnClickQuitButton();
            Play(FrameTime);
        }
        Console.WriteLine($"Quit: {Engine.quitRequested}");
    }

    /// <summary>
    /// Steps frames for the given game time, until the condition holds or the game quits, printing
    /// the HUD every 10 game seconds.
    /// </summary>
    static void Play(float seconds, Func<bool> until = null)
    {
        // end is fixed once; the condition is checked before each frame, and a null condition
        // never ends the wait early.
        for (float end = Time.time + seconds; Time.time < end && !Engine.quitRequested && !(until?.Invoke() ?? false);)
        {
            Engine.Step(FrameTime);
            if (Time.time >= nextReport && Resources_Handling.instance != null)
            {
                nextReport = Time.time + 10;
                var hud = Resources_Handling.instance;
                Console.WriteLine($"[{Time.time:0}s] scraps {hud.var_scraps.GetComponent<Text>().text}, energy {hud.var_energy.GetComponent<Text>().text}, robots {hud.var_minions.GetComponent<Text>().text}, ship {Player.instance.Life} hp; machines {Object.FindObjectsOfType<WorkingThing>().Length}, wrecks {Object.FindObjectsOfType<Scrap>().Length}, enemies {Object.FindObjectsOfType<Enemy_Behaviour>().Length}");
            }
        }
    }

    static T Landed<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>().FirstOrDefault(t => t.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll);
    }

    static void ClickOn(GameObject obj)
    {
        // Puts the mouse over the object's position; the next frame's ray cast sends OnMouseOver
        // to the highest collider under that point, together with the queued click.
        Input.mousePosition = Camera.main.WorldToScreenPoint(obj.transform.position);
        Input.Click();
        Play(FrameTime);
    }

    /// <summary>
    /// Calls the handler that the button would call, only while it is interactable.
    /// </summary>
    static void Press(Transform button, Action handler)
    {
        bool interactable = button.GetComponent<Button>().interactable;
        Console.WriteLine($"Press {button.parent.gameObject.name}/{button.gameObject.name}{(interactable ? "" : ": not interactable")}");
        if (interactable) handler();
    }

    static void Show(Transform node, string path)
    {
        var text = node.GetComponent<Text>();
        var button = node.GetComponent<Button>();
        if (text != null && text.text != "") Console.WriteLine($"  {path}: {text.text.Replace("\n", " | ")}");
        if (button != null && !button.interactable) Console.WriteLine($"  {path}: (disabled)");
        foreach (Transform child in node) Show(child, path + "/" + child.gameObject.name);
    }
}

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps one scene in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scenes as example/ builds them, frame by frame, through the stand-in's input.
/// </summary>
static class Game
{
    public const float Frame = 0.05f;

    public static Resources_Handling Resources => Resources_Handling.instance;
    public static PlayerWindow Window => Player.instance.playerInterface.GetComponent<PlayerWindow>();
    public static GameObject Panel => ScrapManager.instance.scrapInterface;

    /// <summary>
    /// Loads the scene and runs its first frame. Unless spawning, what that frame drops is taken
    /// away and nothing more falls.
    /// </summary>
    public static void Load(string scene = "PlayScene", bool spawning = false)
    {
        Scenes.Start(scene);
        var spawner = Object.FindObjectsOfType<ScrapManager>().FirstOrDefault();
        if (!spawning && spawner != null) spawner.MinTimeBetweenSpawns = spawner.MaxTimeBetweenSpawns = 1e6f;
        Engine.Step(Frame);
        if (!spawning) foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) Object.Destroy(body.gameObject);
        Engine.Step(Frame);
    }

    public static void Run(float seconds, Func<bool> until = null)
    {
        for (float end = Time.time + seconds; Time.time < end && !(until?.Invoke() ?? false);) Engine.Step(Frame);
    }

    public static void Click(GameObject obj)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(obj.transform.position);
        Input.Click();
        Engine.Step(Frame);
    }

    public static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Step(Frame);
    }

    /// <summary>
    /// One of the spawner's prefabs, put on the ground as if it had fallen there.
    /// </summary>
    public static GameObject Drop(GameObject prefab, float x, float z)
    {
        var obj = Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity);
        Run(0.1f);
        return obj;
    }

    public static Robot BuyRobot()
    {
        Window.RobotClicked();
        Run(1.2f);
        return Object.FindObjectsOfType<Robot>().Last();
    }

    /// <summary>
    /// Chooses Move on the machine's panel and clicks the point with the crosshair.
    /// </summary>
    public static void Move(GameObject machine, Vector3 point)
    {
        Click(machine);
        ScrapManager.instance.OnLeftButtonClick();
        Input.mousePosition = Camera.main.WorldToScreenPoint(point);
        Run(0.2f);
        Input.Click();
        Engine.Step(Frame);
    }

    public static Transform Find(GameObject root, string path) => path.Split('/').Aggregate(root.transform, (node, name) => node.Find(name));
    public static string Text(GameObject root, string path) => Find(root, path).GetComponent<Text>().text;
    public static bool Interactable(GameObject root, string path) => Find(root, path).GetComponent<Button>().interactable;
    public static float DistanceXZ(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, 0, a.z - b.z).magnitude;
}

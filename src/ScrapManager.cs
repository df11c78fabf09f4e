/*
 * Spawns objects at random intervals and handles the shared action panel that robots, wrecks and
 * working things open on click. Each spawn draws from a weighted list whose entries unlock by the
 * time elapsed since the first Turret was drawn. The pick is placed on a ring around the origin
 * or, for flying enemies, at x = -maxCoord. The panel's two buttons turn the selected object into
 * tasks in RobotManager.instance.tasks, or cancel a robot's task.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrapManager : MonoBehaviour
{
    public int maxCoord;
    public float MinTimeBetweenSpawns = 5;
    public float MaxTimeBetweenSpawns = 15;

    /// <summary>
    /// Starts at 0, so a spawn happens as soon as Time.time passes zero.
    /// </summary>
    private float nextSpawn;

    public GameObject scrapInterface;
    public GameObject selectedScrap;
    public GameObject crosshair;
    /// <summary>
    /// Stays at -1 until the first Turret is drawn; the later unlocks count from that moment.
    /// </summary>
    public float TimeStart;

    [Header("Objects")]
    public GameObject Generator;
    public GameObject Turret;
    public GameObject FullScrap;
    public GameObject LittleScrap;
    public GameObject Enemy;
    public GameObject FlyingEnemy;

    public static ScrapManager instance;

    // Start is called before the first frame update
    private void Start()
    {
        instance = this;
        TimeStart = -1;
    }

    /// <summary>
    /// Adding obj count times makes its chance count over the list size.
    /// </summary>
    private void AddPoss(List<GameObject> list, GameObject obj, int count)
    {
        for (int i = 0; i < count; i++)
        {
            list.Add(obj);
        }
    }

    private GameObject GetThingToSpawn()
    {
        List<GameObject> possibilities = new List<GameObject>();

        AddPoss(possibilities, Generator, 10);
        AddPoss(possibilities, Turret, 15);

        // Fifty seconds after the first Turret, the list holds Generator 10, Turret 15, Enemy 20,
        // FullScrap 15 and LittleScrap 30, which is 90 entries and a Turret chance of 15 in 90.
        // Before the clock starts, only Generator and Turret are in the list, and Turret wins 15
        // times in 25.
        if (TimeStart != -1 && Time.time - TimeStart > 30)
        {
            AddPoss(possibilities, Enemy, 20);
        }
        if (TimeStart != -1 && Time.time - TimeStart > 60)
        {
            AddPoss(possibilities, FlyingEnemy, 10);
        }

        if (TimeStart != -1 && Time.time - TimeStart > 45)
        {
            AddPoss(possibilities, FullScrap, 15);
            AddPoss(possibilities, LittleScrap, 30);
        }

        GameObject spawned = possibilities[Random.Range(0, possibilities.Count)];
        if (TimeStart == -1 && spawned == Turret)
        {
            TimeStart = Time.time;
        }
        return spawned;
    }

    private Vector3 getSpawnPosition()
    {
        Vector3 point;
        Vector3 v;
        do
        {
            // Integer Range excludes maxCoord, and the loop retries until the point is more than 7
            // units from the origin horizontally. maxCoord must therefore be at least 5, so that
            // the corner (-5, -5) at about 7.07 units can be drawn; otherwise the loop never ends.
            point = new Vector3(Random.Range(-maxCoord, maxCoord), 16, Random.Range(-maxCoord, maxCoord));
            v = new Vector3(point.x, 0, point.z);
        }
        while (v.magnitude <= 7);
        return point;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Time.time > nextSpawn)
        {
            nextSpawn = Time.time + Random.Range(MinTimeBetweenSpawns, MaxTimeBetweenSpawns);
            GameObject toSpawn = GetThingToSpawn();
            if (toSpawn == FlyingEnemy)
            {
                Instantiate(toSpawn, new Vector3(-maxCoord, 16, Random.Range(-maxCoord, 0)), Quaternion.Euler(Vector3.zero));
            }
            else
            {
                Instantiate(toSpawn, getSpawnPosition(), Quaternion.Euler(Vector3.zero));
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            scrapInterface.SetActive(false);
        }
    }

    public void OnLeftButtonClick()
    {
        scrapInterface.SetActive(false);
        // Dispatch is by component: a WorkingThing gets a crosshair aimed at it, a Robot loses its
        // current task, and anything else is treated as a Scrap and gets a one-robot Repair task.
        if (selectedScrap.TryGetComponent(out WorkingThing _))
        {
            Instantiate(crosshair).GetComponent<Crosshair>().target = selectedScrap;
        }
        else if (selectedScrap.TryGetComponent(out Robot _))
        {
            if (selectedScrap.GetComponent<Robot>().currentTask != null)
            {
                RobotManager.instance.RemoveTask(selectedScrap.GetComponent<Robot>().currentTask);
            }
        }
        else
        {
            RobotManager.instance.tasks.Add(new Task
            {
                target = selectedScrap,
                robotNeeded = 1,
                task = Task.TaskType.Repair
            });
        }
    }

    public void OnRightButtonClick()
    {
        scrapInterface.SetActive(false);
        // A Scrape task is added for whatever is selected; a robot's panel disables this button.
        RobotManager.instance.tasks.Add(new Task
        {
            target = selectedScrap,
            robotNeeded = 1,
            task = Task.TaskType.Scrape
        });
    }
}

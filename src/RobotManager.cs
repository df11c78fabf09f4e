/*
 * Owns the shared task list and runs robot work on a fixed tick. Each frame it catches the tick
 * clock up to Time.time, refreshing the robot array and calling RobotTick on every robot once per
 * elapsed tick, then moves the targets of fully staffed Move tasks. Start publishes the instance
 * that robots and scraps use to reach the tasks and RemoveTask.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotManager : MonoBehaviour
{
    public Robot[] robots;

    public List<Task> tasks = new List<Task>();
    public float tickTime = 1;
    float lastTickTime;

    public GameObject robotPrefab;
    public GameObject bulletPrefab;
    public float MoveSpeed = 1;

    public static RobotManager instance;

    // Start is called before the first frame update
    private void Start()
    {
        instance = this;
        lastTickTime = Time.time;
        Bullet.prefab = bulletPrefab;
    }

    void TickUpdate()
    {
        robots = FindObjectsOfType<Robot>();
    }

    // Update is called once per frame
    private void Update()
    {
        // If the clock lags by more than 15 seconds, it jumps to the present and skips the backlog
        // instead of running every missed tick.
        while (Time.time - lastTickTime > 15)
            lastTickTime = Time.time; // only useful when starting the game and the tickTime is longer than Time.fixedDeltaTime.
        // Runs one tick per tickTime elapsed: lastTickTime 10, tickTime 1 and a time of 12.5 give
        // three ticks, ending at 13. tickTime must be positive for this loop to end.
        while (lastTickTime < Time.time)
        {
            lastTickTime += tickTime;
            TickUpdate();
            foreach (Robot robot in robots)
                robot.RobotTick();
        }
        foreach (Task task in tasks)
        {
            if (task.task == Task.TaskType.Move && task.arrived.Count >= task.robotNeeded)
            {
                Vector3 distXZ = task.targetPos - task.target.transform.position;
                distXZ.y = 0;
                if (distXZ.magnitude < 0.5f)
                {
                    RemoveTask(task);
                    // Returns at once, because removing from tasks inside the foreach would make
                    // the enumerator throw; the remaining tasks move on the next frame.
                    return;
                }
                else
                {
                    // Speed grows with the number of arrived robots and is divided by the target's
                    // Weight: MoveSpeed 1, Weight 2 and four robots give 2 units per second.
                    task.target.transform.position += distXZ.normalized
                        * MoveSpeed
                        * Time.deltaTime
                        / task.target.GetComponent<WorkingThing>().Weight
                        * task.arrived.Count;
                }
            }
        }
    }

    public void RemoveTask(Task task)
    {
        foreach (Robot robot in task.robotsAssigned)
        {
            robot.currentTask = null;
        }
        tasks.Remove(task);
    }

    public int GetRobotCost()
    {
        if (robots.Length < 2)
            return 5;
        // Cost doubles for each existing robot: three robots cost 5 × 2² = 20, and one robot gives
        // 5 on either branch.
        return 5 * (int)Mathf.Pow(2, robots.Length - 1); //Cost per robot.
    }

    public void SpawnRobot()
    {
        Instantiate(robotPrefab, new Vector3(Random.Range(-2f, 2f), Random.Range(3f, 5f), Random.Range(-2f, 2f)), Quaternion.Euler(Vector3.zero));
    }
}

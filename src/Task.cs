/*
 * Plain shared record of one job: robots claim it through robotsAssigned, Move progress counts
 * arrived, and RemoveTask frees every assigned robot.
 */
using System.Collections.Generic;
using UnityEngine;

public class Task
{
    public GameObject target;
    public TaskType task;
    public Vector3 targetPos;
    public int robotNeeded;
    public List<Robot> robotsAssigned = new List<Robot>();
    public List<Robot> arrived = new List<Robot>();

    public enum TaskType
    {
        None,
        Scrape,
        Repair,
        Move
    }
}

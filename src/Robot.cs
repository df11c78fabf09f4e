/*
 * Drives one worker robot. Each frame an idle robot drifts toward the world origin and claims the
 * first task in RobotManager.instance.tasks that has fewer assigned robots than it needs, while a
 * busy robot walks toward its task's target. The actual work happens in RobotTick, which
 * RobotManager calls once per tick rather than once per frame, and only once the robot is within
 * reach of the target. Clicking the robot opens the shared ScrapManager panel with an abort button
 * for its task.
 */
using System.Linq;
using UnityEngine;

public class Robot : MonoBehaviour
{
    /// <summary>
    /// Set in Update when the robot claims a task; RobotManager.RemoveTask sets it back to null for
    /// every assigned robot, which sends the robot back to picking work.
    /// </summary>
    public Task currentTask;
    /// <summary>
    /// Grows by acceleration each moving frame up to maxSpeed and drops to zero on arrival, so
    /// every trip starts from rest.
    /// </summary>
    private float currentSpeed;
    public float maxSpeed;
    public float acceleration;
    public int Life;
    public int MaxLife;

    /// <summary>
    /// Damage is truncated to an int before it is subtracted, so 2.9 removes 2 points; at zero or
    /// below the robot's GameObject is destroyed.
    /// </summary>
    public void RemoveLife(float damage)
    {
        Life -= (int)damage;
        if (Life <= 0)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Clamps only from above: Life 8, MaxLife 10 and Heal(5) leave Life at 10.
    /// </summary>
    public void Heal(int amount)
    {
        Life += amount;
        if (Life > MaxLife)
        {
            Life = MaxLife;
        }
    }

    void OnDestroy()
    {
        Bullet.DeleteBullets(gameObject);
    }

    /// <summary>
    /// -1 marks that no timed scrape of a WorkingThing has started; otherwise it holds the
    /// Time.time of the first tick in range.
    /// </summary>
    private float arrivalTime = -1;

    /// <summary>
    /// Moves on the horizontal plane only and returns true once the robot is within 0.3 units of
    /// dest.
    /// </summary>
    private bool MoveTo(Vector3 dest)
    {
        Vector3 planDest = dest - transform.position;
        planDest.y = 0;
        if (planDest.magnitude < 0.3)
        {
            currentSpeed = 0;
            return true;
        }

        // The direction is normalized only beyond one unit, so closer in the step shrinks with
        // distance: at 0.5 units away the robot covers half its usual per-frame distance and eases
        // into the target.
        if (planDest.sqrMagnitude > 1)
            planDest = planDest.normalized;
        // Uses the speed from before this frame's acceleration, so the first frame after a stop
        // moves nothing.
        Vector3 distXZ = planDest * currentSpeed * Time.deltaTime;
        transform.position += distXZ;
        currentSpeed += Time.deltaTime * acceleration;
        if (currentSpeed > maxSpeed)
            currentSpeed = maxSpeed;
        return false;
    }

    private void Update()
    {
        if (currentTask == null)
        {
            // Idle robots head back to the origin while they wait for work.
            MoveTo(Vector3.zero);
            // Claims the first open task in list order. Adding itself to robotsAssigned is what
            // lets the capacity check stop other robots from over-filling the task.
            currentTask = RobotManager.instance.tasks.Where(x => x.robotsAssigned.Count < x.robotNeeded).FirstOrDefault();
            if (currentTask != null)
                currentTask.robotsAssigned.Add(this);
        }
        else
        {
            MoveTo(currentTask.target.transform.position);
        }
    }

    public void RobotTick()
    {
        if (currentTask != null)
        {
            Vector3 distXZ = currentTask.target.transform.position - transform.position;
            distXZ.y = 0;
            // Work starts within 2 units horizontally (squared distance under 4), a wider radius
            // than the 0.3 units where MoveTo stops.
            if (distXZ.sqrMagnitude < 2 * 2)
            {
                switch (currentTask.task)
                {
                    case Task.TaskType.Scrape:
                        {
                            {
                                // A WorkingThing is scraped by waiting. The first in-range tick
                                // stamps arrivalTime; on the first tick more than ScrapValue
                                // seconds later, the robot pays out ScrapValue scraps, destroys
                                // the target and removes the task.
                                if (currentTask.target.TryGetComponent<WorkingThing>(out WorkingThing thing))
                                {
                                    //Using workingThing
                                    if (arrivalTime == -1)
                                        arrivalTime = Time.time;
                                    if (Time.time - arrivalTime > thing.ScrapValue)
                                    {
                                        Resources_Handling.instance.scraps += thing.ScrapValue;
                                        Destroy(thing.gameObject);
                                        RobotManager.instance.RemoveTask(currentTask);
                                        // Reset so the next timed scrape starts a fresh timer.
                                        arrivalTime = -1;
                                    }
                                }
                                else
                                {
                                    Scrap scrap = currentTask.target.GetComponent<Scrap>();

                                    // Plain scrap pays out at most 1 per tick, and the Scrap
                                    // removes the task itself when it runs out.
                                    Resources_Handling.instance.scraps += scrap.ScrapMe(currentTask, 1);
                                }
                                break;
                            }
                        }
                    case Task.TaskType.Repair:
                        {
                            // Repair adds one unit per tick, and only while more than one scrap is
                            // held; the amount subtracted is the count that Scrap.Repair returns.
                            if (Resources_Handling.instance.scraps > 1)
                            {
                                int scrapCount = currentTask.target.GetComponent<Scrap>().Repair(currentTask, 1);
                                Resources_Handling.instance.scraps -= scrapCount;
                            }
                            break;
                        }
                    case Task.TaskType.Move:
                        {
                            // Records each robot's arrival once; RobotManager moves the target
                            // only after arrived holds robotNeeded robots.
                            if (!currentTask.arrived.Contains(this))
                            {
                                currentTask.arrived.Add(this);
                            }
                            break;
                        }
                }
            }
        }
    }


    /// <summary>
    /// A left click opens the shared panel next to the robot, unless the player interface is
    /// already showing.
    /// </summary>
    private void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Player.instance.playerInterface.activeInHierarchy)
                return;
            GameObject scrapInterface = ScrapManager.instance.scrapInterface;
            scrapInterface.SetActive(true);

            RectTransform canvasRect = scrapInterface.GetComponent<RectTransform>();

            Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
            Rect screenRect = Camera.main.pixelRect;
            Vector2 canvasPivot = Vector2.zero;
            Vector2 canvasAnchor = Vector2.zero;
            // The pivot flips to the side facing the screen centre. A robot on the right half gets
            // pivot x of 1, so the panel opens leftward from its screen point.
            if (screenPoint.x > screenRect.width / 2)
                canvasPivot.x += 1;
            else
                canvasAnchor.x += 1;
            if (screenPoint.y > screenRect.height / 2)
                canvasPivot.y += 1;
            else
                canvasAnchor.x += 1;
            canvasRect.pivot = canvasPivot;
            canvasRect.anchoredPosition = canvasAnchor;
            canvasRect.position = screenPoint;

            GameObject scrapInterfaceLeftPanel = scrapInterface.transform.Find("LeftPanel").gameObject;
            scrapInterfaceLeftPanel.transform.Find("Button").Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Abort task";
            scrapInterfaceLeftPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = true;
            scrapInterfaceLeftPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Abort current task";

            GameObject scrapInterfaceRightPanel = scrapInterface.transform.Find("RightPanel").gameObject;
            scrapInterfaceRightPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "";
            // The right button is disabled because robots have no scrap option.
            scrapInterfaceRightPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = false;

            scrapInterface.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text = "RepairBot" + " (" + Life + "/" + MaxLife + " hp)";
            // Selecting the robot makes ScrapManager.OnLeftButtonClick take its Robot branch and
            // remove the robot's current task.
            ScrapManager.instance.selectedScrap = gameObject;
        }
    }
}

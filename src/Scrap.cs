/*
 * Holds one wreck's repair progress. Robots on a Repair task raise repairStatus until it reaches
 * totalRepairCost, which swaps the wreck for the repaired prefab. Robots on a Scrape task lower
 * repairStatus and earn scraps until it reaches zero, and then the wreck is destroyed. Both paths
 * remove their task through RobotManager, so the assigned robots go idle. Clicking the wreck fills
 * the shared panel with repair and scrap options and selects it.
 */
using UnityEngine;

public class Scrap : MonoBehaviour
{
    public GameObject repaired;
    /// <summary>
    /// Shown as the panel header. As a field of this class, it hides the inherited Object.name
    /// instead of renaming the GameObject.
    /// </summary>
    public string name = "Scrap";
    public int totalRepairCost;
    public int repairStatus;
    public int weight;
    public bool used;

    public int GetScrapNeeded()
    {
        return totalRepairCost - repairStatus;
    }

    public int GetScrapeable()
    {
        // Scrap value is repairStatus divided by 1.2, rounded up: 6 and 5 both give 5, and 4 gives
        // 4.
        return Mathf.CeilToInt(repairStatus / 1.2f);
    }

    private void RepairFinished()
    {
        Instantiate(repaired, transform.position, Quaternion.Euler(0, 0, 0));
        // Removes the old wreck after a tiny delay, once the replacement exists.
        Destroy(gameObject, 0.001f);
    }

    public int Repair(Task task, int count)
    {
        repairStatus += count;
        // Overshoot still counts: with a total of 10, a status of 9 and a count of 1, the status
        // reaches 10, the task is removed and the repaired object spawns. The count is returned
        // unchanged, and the robot deducts that amount.
        if (repairStatus >= totalRepairCost)
        {
            RobotManager.instance.RemoveTask(task);
            RepairFinished();
        }
        return count;
    }

    public int ScrapMe(Task task, int count)
    {
        // Scrapping shares repairStatus with repairing, so scrapping undoes repair progress one
        // unit at a time. It pays what GetScrapeable drops by, so in all what the panel shows.
        int scrapeable = GetScrapeable();
        // Going from 6 to 5 pays 5 − 5 = 0, then going from 5 to 4 pays 5 − 4 = 1.
        repairStatus -= count;
        if (repairStatus <= 0)
        {
            RobotManager.instance.RemoveTask(task);
            Destroy(gameObject);
        }
        return scrapeable - GetScrapeable();
    }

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
            scrapInterfaceLeftPanel.transform.Find("Button").Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Repair";
            // Repair is offered only when a repaired prefab is set; the cost shown is what
            // remains, totalRepairCost − repairStatus.
            if (repaired != null)
            {
                scrapInterfaceLeftPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = true;
                scrapInterfaceLeftPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Repair for " + GetScrapNeeded() + " scraps.";
            }
            else
            {
                scrapInterfaceLeftPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = false;
                scrapInterfaceLeftPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Can't repair..";
            }

            GameObject scrapInterfaceRightPanel = scrapInterface.transform.Find("RightPanel").gameObject;
            scrapInterfaceRightPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = true;
            scrapInterfaceRightPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Scrap for " + GetScrapeable() + " scraps.";

            scrapInterface.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text = name;

            // Selecting the wreck sends a later left click to ScrapManager's Repair branch and a
            // right click to a Scrape task.
            ScrapManager.instance.selectedScrap = gameObject;
        }
    }
}

/*
 * Marks an object that robots can move or scrape, and fills the shared panel when the object is
 * clicked. Weight slows Move tasks in RobotManager. ScrapValue is both the number of scraps a
 * robot pays out for the object and the number of seconds the robot must stay before paying.
 */
using UnityEngine;

public class WorkingThing : MonoBehaviour
{
    public int Weight = 1;
    public string Name = "Engine";
    public int ScrapValue;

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
            // The pivot is chosen so the panel opens from the object's screen point toward the
            // screen centre.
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
            scrapInterfaceLeftPanel.transform.Find("Button").Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Move";
            scrapInterfaceLeftPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = true;
            scrapInterfaceLeftPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Move object with " + Weight + " robots.";

            GameObject scrapInterfaceRightPanel = scrapInterface.transform.Find("RightPanel").gameObject;
            scrapInterfaceRightPanel.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().interactable = true;
            scrapInterfaceRightPanel.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "Scrap for " + ScrapValue;

            // -1 means no Ally_Behaviour or EnergyTruc was found, and the header then shows Name
            // without hit points; Ally_Behaviour is checked first.
            int life = -1;
            if (TryGetComponent(out Ally_Behaviour ally))
            {
                life = ally.Life;
            }
            else if (TryGetComponent(out EnergyTruc truc))
            {
                life = truc.Life;
            }
            if (life != -1)
            {
                scrapInterface.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text = Name + " (" + life + " hp)";
            }
            else
            {
                scrapInterface.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text = Name;
            }
            // Selecting the object routes a left click to the crosshair branch of
            // OnLeftButtonClick and a right click to a Scrape task, which Robot completes by
            // waiting ScrapValue seconds.
            ScrapManager.instance.selectedScrap = gameObject;
        }
    }
}

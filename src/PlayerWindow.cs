/*
 * The base control window. Each second, and after each purchase, it refreshes the robot button and
 * the five system buttons from Player.instance and Resources_Handling.instance. The buttons call
 * RobotClicked, UpgradeClicked and ScrapClicked with the system index, which move scraps between
 * the stock and buildLevels. Finishing the fuselage loads the win scene, and Escape hides the
 * window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerWindow : MonoBehaviour
{
    public float lastTick = -1;
    /// <summary>
    /// Sets a system button's state and text from its build level. The fuselage (level 4) only
    /// opens once systems 0 to 3 are all finished. A finished system is disabled and shows its
    /// cost, a -1 level shows as not found, and any other level shows progress.
    /// </summary>
    void UpgradeButton(GameObject go, int level, string text)
    {
        if(level == 4)
        {
            var canFinalFly = true;
            for(int i = 0; i < 4; i++)
            {
                if(Player.instance.requiredScraps[i] != Player.instance.buildLevels[i])
                {
                    canFinalFly = false;
                }
            }
            if (canFinalFly)
            {
                go.GetComponent<Button>().interactable = true;
                go.transform.Find("Text").GetComponent<Text>().text = $"{text}\nBuild: {Player.instance.buildLevels[level]}/{Player.instance.requiredScraps[level]} scraps.";
            }
            else
            {
                go.GetComponent<Button>().interactable = false;
                go.transform.Find("Text").GetComponent<Text>().text = $"{text}\nUnlock all other systems to build it";
            }
        } else if(Player.instance.requiredScraps[level] - Player.instance.buildLevels[level] == 0)
        {
            go.GetComponent<Button>().interactable = false;
            go.transform.Find("Text").GetComponent<Text>().text = $"{text}\n{Player.instance.requiredScraps[level]} scraps";
        }
        else
        {
            if (Player.instance.buildLevels[level] == -1)
            {
                go.GetComponent<Button>().interactable = false;
                go.transform.Find("Text").GetComponent<Text>().text = $"{text}\nFind one to build it";
                // Also disables the child named Button on this entry.
                if(level != 4) go.transform.Find("Button").GetComponent<Button>().interactable = false;
            }
            else
            {
                go.GetComponent<Button>().interactable = true;
                go.transform.Find("Text").GetComponent<Text>().text = $"{text}\nBuild: {Player.instance.buildLevels[level]}/{Player.instance.requiredScraps[level]} scraps.";
            }
        }
    }

    public void UpdateWindow()
    {
        var robotCost = RobotManager.instance.GetRobotCost();
        var go = this.transform.Find("RobotButton").gameObject;
        // The buy button is enabled only when the stock covers the current robot cost.
        go.GetComponent<Button>().interactable = robotCost <= Resources_Handling.instance.scraps;
        go.transform.Find("Text").GetComponent<Text>().text = $"Buy robot ({robotCost} scraps)";
        
        go = this.transform.Find("ShieldButton").gameObject;
        UpgradeButton(go, 0, "RepairBay: repair allies structures");

        go = this.transform.Find("RadarButton").gameObject;
        UpgradeButton(go, 1, "Radar: detect enemies and wrecks");

        go = this.transform.Find("GeneratorButton").gameObject;
        UpgradeButton(go, 2, "Generator: create energy");

        go = this.transform.Find("RecyclerButton").gameObject;
        UpgradeButton(go, 3, "Recycler: transform unused energy to scrap");

        go = this.transform.Find("FuselageButton").gameObject;
        UpgradeButton(go, 4, "Fuselage: allows you to fly");
        // The maximum shown is a fixed 50, not read from Player.
        this.transform.Find("HealthText").GetComponent<Text>().text = $"Health {Player.instance.Life}/50";
    }
    public void RobotClicked()
    {
        var robotCost = RobotManager.instance.GetRobotCost();
        if (Resources_Handling.instance.scraps < robotCost) return;
        Resources_Handling.instance.scraps -= robotCost;
        RobotManager.instance.SpawnRobot();
        UpdateWindow();
    }
    public void ScrapClicked(int button)
    {
        if (Player.instance.buildLevels[button] == -1) return;
        // Refunds 80% rounded down (level 14 returns 11 scraps) and resets the level to 0; the
        // window catches up on the next one-second refresh.
        Resources_Handling.instance.scraps += (int)Mathf.Floor(Player.instance.buildLevels[button]*0.8f);
        Player.instance.buildLevels[button] = 0;
    }
    public void UpgradeClicked(int button)
    {
        if (Player.instance.buildLevels[button] == -1) return;
        // Invests what is affordable up to the remaining cost. With 30 scraps, cost 50 and level
        // 35, 15 is spent and the system finishes; with 10 scraps the level reaches 45.
        var needed = Mathf.Min(Resources_Handling.instance.scraps, Player.instance.requiredScraps[button] - Player.instance.buildLevels[button]);
        Player.instance.buildLevels[button]+=needed;
        Resources_Handling.instance.scraps -= needed;
        if(button == 4 && Player.instance.buildLevels[button] == Player.instance.requiredScraps[button])
        {
            SceneManager.LoadScene("WinScene");
        }
        UpdateWindow();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.gameObject.SetActive(false);
        }
        // The periodic refresh keeps the buttons in step with scraps earned elsewhere.
        if (Time.time - lastTick > 1)
        {
                UpdateWindow();
        lastTick = Time.time;
        }
    }
}

/*
 * The player's base: it holds health, the build levels and costs of five systems, and exposes
 * itself through the static instance. Every two seconds it applies the finished systems. The
 * generator raises this object's EnergyGeneration, the recycler converts spare energy to scraps,
 * and the repair bay heals EnergyTruc-tagged objects. Clicking the base opens playerInterface near
 * its screen position, and reaching zero Life loads the game over scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    public GameObject playerInterface;
    /// <summary>
    /// Indexed like requiredScraps. A system is finished when its level equals its cost, and
    /// PlayerWindow treats -1 as not yet found.
    /// </summary>
    public List<int> buildLevels;
    float lastTick = -1;
    int healthTickCount;
    public List<int> requiredScraps = new List<int> {
        //shield, radar, generator, recycler, fuselage
        25, 50, 100, 150, 300
    };
    public int Life;
    public static Player instance;

    void Start()
    {
        instance = this;
        // Shield starts between 8 and 14 (25/3 rounded down, up to 25/1.7), radar between 5 and 6
        // (25/5 up to 25/4), and the rest at 0.
        buildLevels = new List<int> { 
            (int)UnityEngine.Random.Range(requiredScraps[0]/3, requiredScraps[0]/1.7f),    //Defense
            (int)UnityEngine.Random.Range(requiredScraps[0]/5, requiredScraps[0]/4f),      //Radar
            0,  //Generator
            0,  //Recycler
            0   //Fuselage
        };
    }
    private void OnDestroy()
    {
        Bullet.DeleteBullets(this.gameObject);
    }
    public void RemoveLife(float damage)
    {
        Life -= (int)damage;
        if (Life <= 0)
        {
            Destroy(gameObject);
            SceneManager.LoadScene("GameOverScene");
        }
    }
    private void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Ignores the click while the scrap interface is showing.
            if(ScrapManager.instance.scrapInterface.activeInHierarchy){
            return;
            }
            playerInterface.SetActive(true);
            var rt = playerInterface.GetComponent<RectTransform>();
            var pos = Camera.main.WorldToScreenPoint(this.transform.position);
            var rec = Camera.main.pixelRect;

            var pivot = Vector2.zero;
            var anchor = Vector2.zero;
            // The pivot moves to the far edge on whichever half of the screen the base is on, so
            // the window opens toward the centre.
            if (pos.x > rec.width/2)
            {
                pivot.x = 1;
            } else
            {
                anchor.x = 1;
            }
            if (pos.y > rec.height / 2)
            {
                pivot.y = 1;
            }
            else
            {
                anchor.x = 1;
            }
            rt.pivot = pivot;
            rt.anchoredPosition = anchor;
            rt.position = pos;
        }
        
    }

    void Update()
    {
        if(Time.time - lastTick > 2)
        {
            lastTick = Time.time;
            if(buildLevels[2] == requiredScraps[2])
            {
                GetComponent<EnergyTruc>().EnergyGeneration = 8;

            } else
            {
                GetComponent<EnergyTruc>().EnergyGeneration = 5;
            }
            if(buildLevels[3] == requiredScraps[3])
            {
                int spareEnergy = Resources_Handling.instance.energy - Resources_Handling.instance.energyUsage;
                // Integer division: 7 spare energy yields 2 scraps per tick, and negative spare
                // adds nothing.
                spareEnergy = spareEnergy / 3;
                if (spareEnergy > 0)
                {
                    Resources_Handling.instance.scraps += spareEnergy;
                }
            }
            healthTickCount++;
            // The counter never resets, so from the ninth tick on (about 18 seconds) a finished
            // repair bay heals 1 every tick.
            if(healthTickCount > 8 && buildLevels[0] == requiredScraps[0])
            {
                foreach(var en in GameObject.FindGameObjectsWithTag("EnergyTruc"))
                {
                    if(en.TryGetComponent<Ally_Behaviour>(out Ally_Behaviour ally))
                    {
                        ally.Heal(1);
                    }
                    else if (en.TryGetComponent<Robot>(out Robot robot))
                    {
                        robot.Heal(1);
                    }
                    else if (en.TryGetComponent<EnergyTruc>(out EnergyTruc truc))
                    {
                        truc.Heal(1);
                    }
                }
            }
        }
        
    }
}

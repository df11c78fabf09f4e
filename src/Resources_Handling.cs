/*
 * Tracks the shared scrap and energy stocks through the static instance, which is set in Start.
 * Every second it totals generation and usage over EnergyTruc-tagged objects and drains one scrap
 * while usage exceeds generation, never going below zero. Every frame it writes scraps,
 * spare/total energy and idle/total robots to the UI.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Resources_Handling : MonoBehaviour
{
    public int scraps = 25;
    public int energyUsage;
    public int energy = 5;
    public float lastTick = -1;
    public GameObject var_scraps;
    public GameObject var_energy;
    public GameObject var_minions;
    public int robots_still
    {
        get
        { return RobotManager.instance.robots.Where(x => x.currentTask == null).Count(); }
    }
    public int robots_total
    {
        get
        { return RobotManager.instance.robots.Length; }
    }

    public static Resources_Handling instance;
    void Start()
    {
        instance = this;
    }
    void Update()
    {
        if (Time.time - lastTick > 1)
        {
            lastTick = Time.time;
            // Tagged objects without an EnergyTruc component are skipped.
            var energyTrucs = GameObject.FindGameObjectsWithTag("EnergyTruc").Where(x => x.TryGetComponent<EnergyTruc>(out EnergyTruc _));
            energy = energyTrucs.Sum(x => x.GetComponent<EnergyTruc>().EnergyGeneration);
            energyUsage = energyTrucs.Sum(x => x.GetComponent<EnergyTruc>().EnergyUsage);
            if (energyUsage > energy)
            {
                scraps--;
                if (scraps < 0) scraps = 0;
            }
        }
        var_scraps.GetComponent<Text>().text = scraps.ToString();
        var_energy.GetComponent<Text>().text = $"{energy - energyUsage}/{energy}";
        var_minions.GetComponent<Text>().text = $"{robots_still}/{robots_total}";
    }
}

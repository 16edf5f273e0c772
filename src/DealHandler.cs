/*
 * Keeps each deal's win count in a JSON file under Application.persistentDataPath, named after the
 * deal id. On Awake DealHandler reads the file of every world's tutorial and deals, and keeps in
 * memory only the stats of deals won at least once. GetUserStats searches that list by id, and
 * AddWin creates an entry when needed, increments it and writes it at once.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class DealUserStats
{
    public string dealId;
    public int wins;

    public DealUserStats(string dealId)
    {
        this.dealId = dealId;
        // A missing file leaves wins at 0; an existing one overwrites every field, dealId
        // included.
        Load();
    }

    public void Save()
    {
        File.WriteAllText(GetFileName(), JsonUtility.ToJson(this));
    }

    public void Load()
    {
        if (File.Exists(GetFileName()))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(GetFileName()), this);
        }
    }

    private string GetFileName()
    {
        return Application.persistentDataPath + "/UserData_" + dealId + ".ioio";
    }
}

public class DealHandler : MonoBehaviour
{
    public List<World> worldList = new List<World>();

    private List<DealUserStats> userStats = new List<DealUserStats>();

    private static DealHandler _instance;

    public static DealHandler Instance
    {
        get { return _instance; }
    }

    // Loads the saved stats of every deal that was won before.
    void Awake()
    {
        // Other Awake methods read Instance, so this one must run before them.
        _instance = this;

        foreach (World world in worldList)
        {
            LoadStats(world.tutorialObject);
            foreach (DealObject deal in world.dealList)
            {
                LoadStats(deal);
            }
        }
    }

    void LoadStats(BaseDealObject deal)
    {
        DealUserStats stats = new DealUserStats(deal.id);
        if (stats.wins > 0)
        {
            userStats.Add(stats);
        }
    }

    // The deal's stats, or null for a deal never won.
    public DealUserStats GetUserStats(BaseDealObject deal)
    {
        foreach (DealUserStats stats in userStats)
        {
            if (stats.dealId == deal.id)
            {
                return stats;
            }
        }

        return null;
    }

    public void AddWin(BaseDealObject deal)
    {
        DealUserStats stats = GetUserStats(deal);
        if (stats == null)
        {
            // A deal missing from the list had no win on file, so the fresh stats start at 0 and
            // this win makes 1.
            stats = new DealUserStats(deal.id);
            userStats.Add(stats);
        }

        stats.wins++;
        stats.Save();
    }
}

using UnityEngine; 
using System; 
using System.Collections.Generic; 
using LitJson; 

public class MetaGachaBest
{
    public string Name;
    public List<string> Rewards;
}

/* Top level get list */
public static class MetaGachaManager 
{
	/**
	 * List of all the rewards
	 */
	public static List<MetaGachaBest> metaGachaBest;
    public static Dictionary<string, MetaGachaBest> metaGachaBestDic;
    private static ServerDataManager.ServerResponseDataFile LoadGachaDataConfirm = (string data) =>
    {
		try
        {
			metaGachaBest = JsonMapper.ToObject<List<MetaGachaBest>>(data);

            metaGachaBestDic = new Dictionary<string, MetaGachaBest>();

            foreach (var g in metaGachaBest)
            {
                metaGachaBestDic.Add(g.Name, g);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    };

    /**
     * Load all the gacha's to be used internally for mapping
    */
    public static void LoadData()
    {

		ServerDataManager.Instance.RequestDataFile("GachaBests.JSON", LoadGachaDataConfirm);
    }

    /**
     * Find the specific gacha in the listing, return null if it not found. 
    */
	public static MetaGachaBest FindGachaItem(string gacha)
    {
        MetaGachaBest searchResult;
        metaGachaBestDic.TryGetValue(gacha, out searchResult);

        return searchResult;
    }

    /**
     * Takes in the name of something that exists and returns the relevant list or adds it 
     * to the return value if it is not a gacha
    */
    public static List<string> ExpandReward(string reward)
    {
        List<string> results = new List<string>();
        MetaGachaBest item = FindGachaItem(reward);
        if (item == null)
        {
            results.Add(reward);
        }
        else
        {
            results.AddRange(item.Rewards);
        }

        return results;
    }

    public static List<string> ExpandRewards(string[] rewards)
    {
        List<string> results = new List<string>();
        foreach (var i in rewards)
        {
            results.AddRange(ExpandReward(i));
        }

        return results;
    }

    /* same as expand above except returns whether this is a wrapped item too */
    public static List<KeyValuePair<string, bool>> ExpandRewardEx(string reward)
    {
        List<KeyValuePair<string, bool>> results = new List<KeyValuePair<string, bool>>();
        MetaGachaBest item = FindGachaItem(reward);
        if (item == null)
        {
            results.Add(new KeyValuePair<string, bool>(reward, true));
        }
        else if (item.Rewards.Count == 1)
        {
            results.Add(new KeyValuePair<string, bool>(item.Rewards[0], true));
        }
        else
        {
            foreach (var i in item.Rewards)
            {
                results.Add(new KeyValuePair<string, bool>(i, false));
            }
        }

        return results;
    }

    public static List<KeyValuePair<string, bool>> ExpandRewardsEx(string[] rewards)
    {
        List<KeyValuePair<string, bool>> results = new List<KeyValuePair<string, bool>>();
        foreach (var i in rewards)
        {
            results.AddRange(ExpandRewardEx(i));
        }

        return results;
    }
}

/*
 * Finds experiment entries in ProfileManager's list. Both lookups return null when the profile is
 * not safe to request, the list is null or nothing matches. Entries with a null Name, Id or Value
 * are skipped by both.
 */
using UnityEngine; 
using System.Collections.Generic; 
using LitJson; 

public class MetaExperiment
{
    public string Name;
    public string Id;
    public string Value;
    public bool Selected;
};

public static class MetaExperimentManager
{
    public static MetaExperiment GetExperimentValue(string experimentKey)
    {
        MetaExperiment result = null;
        if (MonoSingletonAuto<ProfileManager>.Instance.SafeToRequest())
        {
            List<MetaExperiment> experiments = MonoSingletonAuto<ProfileManager>.Instance.Experiments;
            if (experiments != null)
            {
                for (int i = 0; i < experiments.Count; ++i)
                {
                    MetaExperiment exp = experiments[i];
                    if (exp.Name == null ||
                        exp.Id == null ||
                        exp.Value == null)
                    {
                        continue;
                    }

                    // There is no break, so when several entries share the name, the last one in
                    // the list is returned.
                    if (exp.Name == experimentKey)
                    {
                        result = exp;
                    }
                }
            }
        }
        return result;
    }

	public static MetaExperiment GetSelectedExperiment()
	{
		MetaExperiment result = null;
		if (MonoSingletonAuto<ProfileManager>.Instance.SafeToRequest())
		{
			List<MetaExperiment> experiments = MonoSingletonAuto<ProfileManager>.Instance.Experiments;
			if (experiments != null)
			{
				for (int i = 0; i < experiments.Count; ++i)
				{
					MetaExperiment exp = experiments[i];
					if (exp.Name == null ||
					    exp.Id == null ||
					    exp.Value == null)
					{
						continue;
					}
					
					// Unlike the name lookup, the first selected entry wins and the loop stops.
					if (exp.Selected)
					{
						result = exp;
						break;
					}
				}
			}
		}
		return result;
	}
}

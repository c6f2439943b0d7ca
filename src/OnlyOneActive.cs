/*
 * Keeps at most one enabled instance per group name, using a static dictionary from each group to
 * its current holder. In normal mode a newcomer deactivates its own object when another instance
 * holds the group. In aggressive mode the newcomer deactivates the holder and takes over.
 * OnDisable frees the group only when the disabled instance is its holder.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnlyOneActive : MonoBehaviour {

    public static readonly Dictionary<string, OnlyOneActive> activeGroups = new Dictionary<string, OnlyOneActive>();
    public bool agresiveMode = false;
    public string groupName = string.Empty;
    
    public void OnEnable()
    {
        if (activeGroups.ContainsKey(groupName))
        {
            if (agresiveMode)
            {
                // Deactivating the holder runs its OnDisable at once, which removes the entry
                // before the Add below.
                activeGroups[groupName].gameObject.SetActive(false);
            }
            else
            {
                if (activeGroups[groupName] != this)
                {
                    this.gameObject.SetActive(false);
                    return;
                }
            }
        }
        activeGroups.Add(groupName, this);
    }

    public void OnDisable()
    {
        if (activeGroups.ContainsKey(groupName))
        {
            if(activeGroups[groupName] == this)
            {
                activeGroups.Remove(groupName);
            }
        }
    }

    public static bool IsActive(string group)
    {
        return activeGroups.ContainsKey(group);
    }
}

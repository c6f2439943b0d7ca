/*
 * Editor asset holding an on/off table keyed by animator state name, plus the matching list of
 * state hashes. The inspector header adds new state names from AnimatorStateSniffer, at most once
 * a minute unless the table is empty. The bulk buttons and DataChanged then sync walkrunStates so
 * that it holds the hash of every state switched on and none switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[CreateAssetMenu(fileName = "promoteAsWalkrunSetup", menuName = "Beldera/Gesturator state promoting setup")]
public class PromoteAsWalkrunSetup : ScriptableObject, AdvancedInspector.IInspectorRunning, AdvancedInspector.IDataChanged {
    /// <summary>
    /// The default value makes the first header draw always refresh.
    /// </summary>
    DateTime lastTime;

    
    [Serializable]
    public class StateDict : AdvancedInspector.UDictionary<string, bool>
    {
    }

    [SerializeField]
    [AdvancedInspector.Collection(MaxDisplayedItems = 1000)]
    public StateDict setup = new StateDict();

    [SerializeField]
    public List<int> walkrunStates = new List<int>();

    [AdvancedInspector.Inspect]
    public int walkRunCount
    {
        get
        {
            return walkrunStates.Count;
        }
        
    }

    [AdvancedInspector.Inspect]
    public void allTrue()
    {
        foreach (string state in setup.Keys.ToList())
        {
            setup[state] = true;
        }
        DataChanged();
    }

    [AdvancedInspector.Inspect]
    public void allFalse()
    {
        foreach (string state in setup.Keys.ToList())
        {
            setup[state] = false;
        }
        DataChanged();
    }

    [AdvancedInspector.Inspect]
    public void invert()
    {
        foreach (string state in setup.Keys.ToList())
        {
            setup[state] = !setup[state];
        }
        DataChanged();
    }

    

    public event AdvancedInspector.GenericEventHandler OnDataChanged;

    bool updating = false;
    public void DataChanged()
    {
        // The updating flag stops a nested call during the sync from running the sync again.
        if (!updating) { 
            updating = true;
            foreach (KeyValuePair<string, bool> entry in setup)
            {
                if (entry.Value)
                {
                    // The Contains check keeps each hash once; Remove on an absent hash does
                    // nothing.
                    if (!walkrunStates.Contains(Animator.StringToHash(entry.Key)))
                    {
                        walkrunStates.Add(Animator.StringToHash(entry.Key));
                    }
                }
                else
                {
                    walkrunStates.Remove(Animator.StringToHash(entry.Key));
                }
            }
            updating = false;
        }
    }

    public void OnFooterGUI()
    {
    }

   
    public void OnHeaderGUI()
    {
        // States are only ever added here, and new ones start switched off.
        if((DateTime.Now - lastTime).TotalMinutes > 1 || (setup.Count == 0)) {
            if (AnimatorStateSniffer.Exists)
            {
                foreach (string state in AnimatorStateSniffer.Instance.stateNames)
                {
                    if (!setup.ContainsKey(state))
                    {
                        setup.Add(state, false);
                    }
                }
                lastTime = DateTime.Now;
            }
        }
    }
}

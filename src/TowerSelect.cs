/*
 * Runs a swipeable tower picker. A snap-scrolling ScrollRect drives a strip of 3D tower roots, and
 * the tower name label and bonus buttons follow the displayed tower. The stored selection is a
 * scene name kept in PlayerPrefs. While the scroller animates, every tower is shown and the strip
 * tracks the scroll. When it stops, only the displayed tower stays active and the bonus GUI
 * returns.
 */
using Bonusator;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Tower
{
    public string name;
    public string sceneName;
    public GameObject root;
    /// <summary>
    /// Indexed in parallel with the bonus buttons, so each tower needs at least as many entries as
    /// there are buttons.
    /// </summary>
    public Transform[] bonusPoisitions;
    public bool selectable;

}



public class TowerSelect : MonoBehaviour
{
    public const string actualTowerKey = "selectedTower";
    public UIBonusButton[] bonuses;
    public Tower[] towers;
    public ScrollRectSnapHelper snapScroller;
    private ScrollRect scroll;
    public Vector3 scrollMultiplier;
    public Transform scrolledObject;
    public GameObject bonusesGui;
    public TMP_Text towerName;
    private int entryTower;
    private int displayedTower;
    /// <summary>
    /// Set by TowerChanged and cleared when scrolling stops; during an animated scroll, the bonus
    /// GUI shows only while it is set.
    /// </summary>
    bool changed;
    /// <summary>
    /// True while a scroll animation is running, so showing the side towers and restoring them each
    /// happen once per movement.
    /// </summary>
    private bool moveStart;

    public void OnEnable()
    {
        scroll = snapScroller.ScrollRect;
        entryTower = GetTowerIdByName(SelectedTowerScene());
        displayedTower = entryTower;
        
    }

    /// <summary>
    /// Runs Animate every frame until the scroller stops; the final pass performs the stop
    /// handling.
    /// </summary>
    IEnumerator EndAnimation()
    {
        while (true)
        {
            Animate();
            if (!snapScroller.Animated)
            {
                break;
            }
            else
            {
                yield return null;
            }
        }
    }

    public void ConfirmSelection()
    {
        // A tower that cannot be selected is not kept on screen; the picker returns to the stored
        // tower.
        if (!towers[displayedTower].selectable)
        {
            ShowSelectedTowerImmediatelly();
        }
    }

    [AdvancedInspector.Inspect]
    public void ShowSelectedTowerImmediatelly()
    {
        // Rereads the stored tower, updates the label and bonuses for it, snaps the scroller and
        // strip to it, and leaves only its root active.
        entryTower = GetTowerIdByName(SelectedTowerScene());
        TowerChanged(this.entryTower);
        snapScroller.setScreenImmediately(this.entryTower);
        for (int i = 0; i< towers.Length; i++)
        {
            towers[i].root.SetActive(i == this.entryTower);
        }
        // The strip sits at index times the multiplier, so tower 2 puts it at twice
        // scrollMultiplier.
        scrolledObject.localPosition = scrollMultiplier * ((float)entryTower);
        bonusesGui.SetActive(false);
        moveStart = false;
    }

    public static string SelectedTowerScene()
    {
        // Falls back to "tety" when nothing has been stored.
        return PlayerPrefs.GetString(actualTowerKey, "tety");
    }

    public int GetTowerIdByName(string name)
    {
        for (int i = 0; i < towers.Length; i++)
        {
            if (towers[i].sceneName.Equals(name))
            {
                return i;
            }
        }
        // An unknown scene name falls back to the first tower.
        return 0;
    }

    public void Update()
    {      
        Animate();
    }

    void Animate()
    {
        if (snapScroller.Animated)
        {
            // If the scroller is disabled during an animation, the picker returns to the stored
            // tower and the animation is cancelled.
            if (!snapScroller.isActiveAndEnabled)
            {                
                this.ShowSelectedTowerImmediatelly();
                snapScroller.Cancel();
                return;
            }
            bonusesGui.SetActive(changed);
            // Maps normalized scroll 0..1 onto the tower indices; with 4 towers, 0.5 moves the strip
            // by 1.5 multipliers.
            scrolledObject.localPosition = scrollMultiplier * scroll.normalizedPosition.x * ((float)towers.Length - 1);
            if (!moveStart)
            {
                this.moveStart = true;
                SideTowersEnable(true);
            }
        }
        else
        {
            this.changed = false;
            if (this.moveStart) {
                this.moveStart = false;
                SideTowersEnable(false);
                bonusesGui.SetActive(true);
            }
        }
        
    }

    void SideTowersEnable(bool enable)
    {
        for(int i = 0; i < towers.Length; i++)
        {
            towers[i].root.SetActive(enable || i == displayedTower);
        }
    }

    public void TowerChanged(int index)
    {
        this.changed = true;
        Debug.Log("Tower changed to " + index);
        // An out-of-range index only sets the change flag and logs.
        if (index < 0 || index >= towers.Length) return;
        if (towerName != null)
        {
            towerName.text = towers[index].name;
        }
        else
        {
            Debug.LogWarning("set tower name object");
            // Pauses the editor's play mode so the missing label can be assigned.
            Debug.Break();
        }
        for(int i =0; i < bonuses.Length; i++)
        {
            // A null position leaves that bonus button following its previous target.
            if (towers[index].bonusPoisitions[i] != null)
            {
                bonuses[i].ObjectToFollow = towers[index].bonusPoisitions[i].gameObject;
            }
        }
        displayedTower = index;
    }
}

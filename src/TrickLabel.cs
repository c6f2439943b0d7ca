/*
 * Two public methods switch the shared active flag of the combo GUI handler on and off; the two
 * text fields are only held for other code.
 */
using UnityEngine;
using Beldera.Terrain;
using ValueAnimator;
using TMPro;

public class TrickLabel : MonoBehaviour {
    public TMP_Text trick;
    public TMP_Text score;
    

    public void show()
    {
        GuiComboHandler.Instance.active = true;
    }

    public void hide()
    {
        GuiComboHandler.Instance.active = false;
    }
}

/*
 * Data and callbacks for one guide step: an optional gating condition, events for show, end and
 * cancel, an optional button to click, and whether a saved guide may resume from this step.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldera.Guide
{
    [System.Serializable]
    public class GuideStep
    {
        public string name;
        public GuideCondition waitFor;
        public UnityEvent onShow;
        public UnityEvent onEnd;
        public UnityEvent onCancel;
        public Button buttonToPerform;

        public bool canStartFrom;
        
        public void Show()
        {
            onShow.Invoke();
        }

        public void Perform()
        {
            // End events run before the button click is simulated.
            onEnd.Invoke();
            if (buttonToPerform != null)
            {
                buttonToPerform.onClick.Invoke();
            }
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }
    }
}

/*
 * Builds the guide's three steps and the conditions they wait for. The "earn" step waits on the
 * 600 MinMoneyCondition. The "tricks" step waits on a MultiCondition holding both the 600 and 1000
 * conditions, so the 600 object is referenced in two places. Step gives every step logging onShow
 * and onEnd events and an empty onCancel.
 */
using Beldera.Guide;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// The new player's guide: a welcome step with its button, a step waiting for 600 coins and one
    /// waiting for 600 and 1000 coins together, the guide operations the buttons call, and the
    /// first-level top-up.
    /// </summary>
    public class MenuGuideScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var guide = new GameObject("Guide");
            var manager = guide.AddComponent<GuideManager>();
            var button = new GameObject("GuideButton").AddComponent<Button>();
            button.onClick.AddListener(() => Debug.Log("Guide button clicked"));

            var coins = new GameObject("MinMoney600").AddComponent<MinMoneyCondition>();
            coins.minMoneyToContinue = 600;
            var more = new GameObject("MinMoney1000").AddComponent<MinMoneyCondition>();
            more.minMoneyToContinue = 1000;
            var both = new GameObject("BothMoney").AddComponent<MultiCondition>();
            both.conditions = new GuideCondition[] { coins, more };

            // Only "welcome" and "tricks" can be started from; "welcome" has no condition and
            // carries the guide button.
            manager.steps = new[]
            {
                Step("welcome", null, true, button),
                Step("earn", coins, false, null),
                Step("tricks", both, true, null),
            };
            new GameObject("GuideOperations").AddComponent<GuideOperations>();
            new GameObject("MenuConsitenceCheck").AddComponent<MenuConsitenceCheck>();
        }

        static GuideStep Step(string name, GuideCondition waitFor, bool canStartFrom, Button button)
        {
            var step = new GuideStep { name = name, waitFor = waitFor, canStartFrom = canStartFrom, buttonToPerform = button };
            // Each event is created here, so none is null; onCancel gets no listeners.
            step.onShow = new UnityEvent();
            // The lambda captures name, so each step logs its own.
            step.onShow.AddListener(() => Debug.Log("Guide step " + name + " shown"));
            step.onEnd = new UnityEvent();
            step.onEnd.AddListener(() => Debug.Log("Guide step " + name + " ended"));
            step.onCancel = new UnityEvent();
            return step;
        }
    }
}

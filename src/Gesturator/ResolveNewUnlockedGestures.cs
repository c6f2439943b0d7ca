/*
 * Chooses the end-game message after a level ends. On the EndGame event it starts a coroutine on a
 * background thread. The coroutine first looks for a gesture unlocked by the level reached this
 * round, and otherwise for a trick the player can now afford. The first match queues a menu hint,
 * sets the end-game variant and stops. Before each Unity-side call the coroutine jumps to the
 * Unity thread.
 */
using BelderaLogger;
using CielaSpike;
using Levels;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Tetrun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gesturator {
    public class ResolveNewUnlockedGestures : MonoBehaviour {
        public void Awake() {
            Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<EndGame>(ResolveNewGestures);
            
        }

        void ResolveNewGestures()
        {
            Task task;
            this.StartCoroutineAsync(ResolveNewGesturesAsync(), out task);
            Debug.Log("xxxx resolve end game variants ");
        }

        IEnumerator ResolveNewGesturesAsync()
        {
            // levelAfter includes this round's score. For example, a gesture with levelToUnlock 5
            // matches when the player moves from level 4 to 5 or higher, but not when already at
            // 5.
            int levelBefore = Info.GetLevel();
            int levelAfter = Info.CalculateLevel(Info.GetTotalScore() + Singleton<LevelStats, DestroyOnLoad>.Instance.GetTotal());
            Dictionary<int, Gesture> gestureMapper = new Dictionary<int, Gesture>();

            CLogger.LogFormat("#guide# resolve for level {0}.", levelAfter);

            Database<Gesture> gestureList = JSONBaseManager.getDatabase<Gesture>();

            // gestureMapper is keyed by gesture number and is complete only when this loop
            // finishes, which is the only path that reaches the trick check.
            foreach (KeyValuePair<int, Gesture> gesture in gestureList.data)
            {
                gestureMapper.Add(gesture.Value.gesture, gesture.Value);
                if (gesture.Value.levelToUnlock <= levelAfter && gesture.Value.levelToUnlock > levelBefore)
                {
                    yield return Ninja.JumpToUnity;
                    CLogger.LogFormat("#guide# Add variant unlocked gesture for {0}.", gesture.Value.gesture);
                    Singleton<LevelLoader, DontDestroyOnLoad>.Instance.AddMessage("menu", "GESTURE_UNLOCKED", gesture.Value.gesture, "hint", 5);
                    EndGameController.instance.SetVariant("GESTURE_UNLOCKED");
                    yield break;
                }
            }
            // Returns to the background thread to read the money totals.
            yield return Ninja.JumpBack;
            Database<TrickInfo> trickList = JSONBaseManager.getDatabase<TrickInfo>();
            int money = MoneyManager.GetMoneyAmount();
            // Money earned from tricks this round is counted, so a trick that only became
            // affordable now still qualifies.
            money += Singleton<LevelStats, DestroyOnLoad>.Instance.CountTrickMoney();
            yield return Ninja.JumpToUnity;
            foreach (KeyValuePair<int, TrickInfo> trick in trickList.data)
            {
                // A trick qualifies when it is unowned, priced above 0 and within money, not
                // similar to another trick, not default-allowed, and its gesture exists and is
                // unlocked.
                if (trick.Value.userData == 0 && trick.Value.price > 0 && trick.Value.price <= money && trick.Value.similarTo == -1 && !trick.Value.defaultAllowed && gestureMapper.ContainsKey(trick.Value.gesture) && (!gestureMapper[trick.Value.gesture].resolveLocked()))
                {
                    yield return Ninja.JumpToUnity;
                    Singleton<LevelLoader, DontDestroyOnLoad>.Instance.AddMessage("menu", "TRICK_AVAILABLE", trick.Value.gesture, "hint", 3);
                    EndGameController.instance.SetVariant("TRICK_AVAILABLE");
                    yield break;
                }
            }
            yield break;
        }
    }
}

// Stand-in for CielaSpike's Thread Ninja: a coroutine that runs on a background thread and hops to the main
// thread (Ninja.JumpToUnity) and back (Ninja.JumpBack). On the main thread its yields are a coroutine's yields.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
    }

    public class Task
    {
        readonly IEnumerator routine;

        internal Task(IEnumerator routine) { this.routine = routine; }

        /// <summary>Runs the routine on a background thread until it asks for the main thread; false when it ended.</summary>
        bool RunInBackground()
        {
            while (routine.MoveNext())
                if (routine.Current == Ninja.JumpToUnity) return true;
            return false;
        }

        /// <summary>The main-thread side: waits for each background stretch until it ends or sleeps (then on later frames)
        /// and steps the main-thread stretches as a coroutine.</summary>
        internal IEnumerator Run()
        {
            bool background = true;
            while (true)
            {
                if (background)
                {
                    System.Threading.Thread worker = null;
                    var stretch = System.Threading.Tasks.Task.Run(() => { worker = System.Threading.Thread.CurrentThread; return RunInBackground(); });
                    while (!stretch.IsCompleted && (worker == null || (worker.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0))
                        System.Threading.Thread.Yield();
                    while (!stretch.IsCompleted) yield return null;
                    if (stretch.IsFaulted) { Debug.LogException(stretch.Exception.GetBaseException()); yield break; }
                    if (!stretch.Result) break;
                    background = false;
                }
                else
                {
                    if (!routine.MoveNext()) break;
                    if (routine.Current == Ninja.JumpBack) background = true;
                    else if (routine.Current != Ninja.JumpToUnity) yield return routine.Current;
                }
            }
        }
    }

    public static class TaskExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task.Run());
        }
    }
}

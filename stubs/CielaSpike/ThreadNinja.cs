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

    public enum TaskState { Init, Running, Done, Cancelled, Error }

    public class Task
    {
        readonly IEnumerator routine;
        public TaskState State { get; private set; }
        public System.Exception Exception { get; private set; }

        internal Task(IEnumerator routine) { this.routine = routine; }

        public void Cancel() { if (State == TaskState.Running || State == TaskState.Init) State = TaskState.Cancelled; }

        /// <summary>Runs the routine on a background thread until it asks for the main thread; false when it ended.</summary>
        bool RunInBackground()
        {
            while (State == TaskState.Running && routine.MoveNext())
                if (routine.Current == Ninja.JumpToUnity) return true;
            return false;
        }

        /// <summary>The main-thread side: waits for each background stretch until it ends or sleeps (then on later frames)
        /// and steps the main-thread stretches as a coroutine.</summary>
        internal IEnumerator Run()
        {
            State = TaskState.Running;
            bool background = true;
            while (State == TaskState.Running)
            {
                if (background)
                {
                    System.Threading.Thread worker = null;
                    var stretch = System.Threading.Tasks.Task.Run(() => { worker = System.Threading.Thread.CurrentThread; return RunInBackground(); });
                    while (!stretch.IsCompleted && (worker == null || (worker.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0))
                        System.Threading.Thread.Yield();
                    while (!stretch.IsCompleted) yield return null;
                    if (stretch.IsFaulted) { Exception = stretch.Exception.GetBaseException(); State = TaskState.Error; Debug.LogException(Exception); yield break; }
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
            if (State == TaskState.Running) State = TaskState.Done;
        }
    }

    public static class TaskExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task.Run());
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return StartCoroutineAsync(behaviour, routine, out Task task);
        }
    }
}

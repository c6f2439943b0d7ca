using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValueAnimator
{
    /// <summary>
    /// Runs value animations: each frame every running animation advances by the scaled or real
    /// frame time (by its TimeType) until it ends, then its value's end is called.
    /// </summary>
    public class ValAnimator : MonoBehaviour
    {
        /// <summary>
        /// Name by which GetById finds this animator; the default animator has none.
        /// </summary>
        public string id;

        private readonly List<Data> animations = new List<Data>();
        private static readonly List<ValAnimator> animators = new List<ValAnimator>();

        void Awake()
        {
            animators.Add(this);
        }

        void OnDestroy()
        {
            animators.Remove(this);
        }

        /// <summary>
        /// The animator without an id, made on a new object when the scene has none.
        /// </summary>
        public static ValAnimator GetDefault()
        {
            return GetById(null);
        }

        /// <summary>
        /// The animator of the given id; an empty id is the default animator.
        /// </summary>
        public static ValAnimator GetById(string id)
        {
            foreach (ValAnimator animator in animators)
            {
                if (animator != null && (animator.id ?? "") == (id ?? ""))
                {
                    return animator;
                }
            }
            ValAnimator created = new GameObject("ValAnimator " + id).AddComponent<ValAnimator>();
            created.id = id;
            return created;
        }

        /// <summary>
        /// Animates a value of the transform for duration seconds; action is called once the
        /// animation's progress reaches actionAt (1 = its end).
        /// </summary>
        public Data addAnimation(Transform tr, Value value, float duration, Action action = null, float actionAt = 1f, IAnimatorCurve curve = null, TimeType timeType = TimeType.GameTime)
        {
            Data data = new Data(tr, value, duration, action, actionAt, curve, timeType);
            animations.Add(data);
            return data;
        }

        /// <summary>
        /// Calls the function each frame with the animation's data (its progress).
        /// </summary>
        public Data addAnimation(Transform tr, Action<Data> process, float duration, Action action = null, float actionAt = 1f, IAnimatorCurve curve = null, TimeType timeType = TimeType.GameTime)
        {
            return addAnimation(tr, new UniversalAnimation(process), duration, action, actionAt, curve, timeType);
        }

        /// <summary>
        /// Stops the running animations of the transform where they are.
        /// </summary>
        public void removeAnimation(Transform tr)
        {
            animations.RemoveAll(a => a.tr == tr);
        }

        void Update()
        {
            foreach (Data data in animations.ToArray())
            {
                if (!animations.Contains(data))
                {
                    continue;
                }
                if (data.tr == null)
                {
                    animations.Remove(data);
                    continue;
                }
                if (!data.process(data.timeType == TimeType.RealTime ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    animations.Remove(data);
                    data.end();
                }
            }
        }
    }
}

/*
 * Reads a scale factor from the data store under the gesturator size key, applies it to this
 * object's x and y local scale, and publishes it through the static Scale and a change event.
 * Awake loads the stored value and writes a default when it reads zero. OnEnable subscribes
 * UpdateScale to store updates of that key, and OnDisable removes the subscription. Update keeps
 * polling the store only while liveUpdate is set; otherwise it switches the component off on its
 * first frame.
 */
using UnityEngine;
using System;
using BelderaDataStore;

namespace Gesturator {
    public class GesturatorScaler : MonoBehaviour {
        public const string GesutatorSizeKey = "gesturatorSize";

        public static event System.Action OnGesturatorScaleChange;
        /// <summary>
        /// Shared by every instance, so the last UpdateScale or SetSize call on any instance wins.
        /// It holds 1.2 until one of them runs.
        /// </summary>
        static float scale = 1.2f;

        public static float Scale
        {
            get
            {
                return scale;
            }
        }

        public bool liveUpdate;
        public Transform tr;

        public float size;

        public void Awake() {
            tr = transform;
            UpdateScale();

            // A zero size after reading means nothing usable is stored. 1.2 is written back, and
            // the change event fires because the size moves from 0 to 1.2.
            if (Mathf.Approximately(size, 0f))
            {
                SetSize(1.2f);
            }
        }

        UpdateAction action;

        public void OnEnable() {
            tr = transform;
            action = DataStore.AddListenerUpdated(UpdateScale, GesutatorSizeKey);
        }

        public void OnDisable() {
            Debug.Log("Removing gesutrator scaler!!!");
            DataStore.RemoveListenerUpdated(action);
        }

        public void Update() {
            if (liveUpdate) {
                UpdateScale();
            } else {
                // Setting enabled to false also runs OnDisable, which unsubscribes from the store.
                enabled = false;
            }
        }

        public void UpdateScale() {
            float oldScale = size;
            size = DataStore.Instance.GetFloat(GesutatorSizeKey);
            scale = size;

            // z stays 1, so only width and height follow the size.
            transform.localScale = new Vector3(size, size, 1);

            // The event fires only when the stored value differs from the previous size, so
            // repeated store updates with the same value stay silent.
            if (!Mathf.Approximately(size, oldScale))
            {
                OnOnGesturatorScaleChange();
            }
        }

        public void SetSize(float size)
        {

            // Zero is replaced by 1, so this path never stores a zero size. For example,
            // SetSize(0) stores 1.
            if (Mathf.Approximately(size, 0f))
            {
                size = 1f;
            }

            scale = size;
            // size is left to UpdateScale, which compares the stored value with it to tell
            // listeners of a change.
            DataStore.Instance.SetFloat(GesutatorSizeKey, size);
            UpdateScale();
        }

        static void OnOnGesturatorScaleChange()
        {
            // Copying the event to a local before the null check keeps a handler removed between
            // the check and the call from causing a null call.
            Action handler = GesturatorScaler.OnGesturatorScaleChange;
            if (handler != null) handler();
        }
    }
}

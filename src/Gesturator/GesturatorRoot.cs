using System.Collections.Generic;
using UnityEngine;
using Beldera.Gui;
using Beldera.JSONBase;
using Beldera.Terrain;
using ValueAnimator;

namespace Gesturator
{
    /// <summary>
    /// The radial gesture control. A touch shows the first ring of leaves around the touch point;
    /// dragging over a shown leaf adds it to the path and shows its sub-leaves. On release the last
    /// leaf's code is the gesture: if it is allowed for the runner's state it is sent as Newgesture,
    /// and the path stays shown until the runner uses or cancels it.
    /// </summary>
    public class GesturatorRoot : GesturatorLeaf
    {
        public static Gesture[] gestures = new Gesture[0];

        [HideInInspector] public GesturatorLeaf[] gestureLeafs = new GesturatorLeaf[0];
        public ValAnimator gAnimator;
        public MotionControl mc;
        public TerrainMatcher tm;
        public CheckPosition[] checkPositions = new CheckPosition[0];
        public Transform root;
        public float gesturatorSize = 1f;
        public GuiTutorialFinger tutorial;
        public GestPhase phase = GestPhase.NONE;
        public Gesture actualGesture;
        public bool gestEnabled = true;

        /// <summary>The runner's direction (1 left, -1 right); facing left mirrors the leaf numbers.</summary>
        public int direction;
        public int gestureInt = -1;
        public bool isnew;
        public int lastGestureDirection;

        /// <summary>The depth of the leaf tree (the root is level 0).</summary>
        int maxLevel;

        void Start()
        {
            gesturator = this;
            gestures = JSONBaseManager.getDatabase<Gesture>().ToArray();
            foreach (Gesture g in gestures)
            {
                g.setContext(this);
            }
            if (mc == null && Singleton<Level, DestroyOnLoad>.Exists)
            {
                mc = Singleton<Level, DestroyOnLoad>.Instance.Mc;
            }
            if (mc != null)
            {
                tm = new TerrainMatcher(mc.terrain, mc.col, mc);
            }
            foreach (GesturatorLeaf l in leafs)
            {
                l.setParent(this);
            }
            countPointSize();
            LevelOperations.Instance.subscribe<GestureUsed>(processUsed);
            LevelOperations.Instance.subscribe<GestureCanceled>(processCanceled);
        }

        void Update()
        {
            resolveGestures();
            if (!gestEnabled)
            {
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                begin();
            }
            // A touch may begin and end in one frame.
            if (phase == GestPhase.DRAW && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                drag();
            }
            if (phase == GestPhase.DRAW && Input.GetMouseButtonUp(0))
            {
                end();
            }
        }

        /// <summary>
        /// Checks every gesture against the runner's present position.
        /// </summary>
        void resolveGestures()
        {
            if (mc == null)
            {
                return;
            }
            direction = (int)mc.direction;
            checkPositions = new CheckPosition[] { new CheckPosition(mc.actualState, mc.stepCorrected, mc.floor) };
            for (int i = 0; i < gestures.Length; i++)
            {
                gestures[i].resolveIfAllowed();
            }
        }

        void begin()
        {
            clear();
            phase = GestPhase.DRAW;
            (root != null ? root : transform).position = getMousePosition();
            foreach (GesturatorLeaf l in leafs)
            {
                l.setActual();
            }
        }

        /// <summary>
        /// A shown leaf under the pointer (a sub-leaf of the path's last leaf) joins the path.
        /// </summary>
        void drag()
        {
            GesturatorLeaf last = gestureLeafs.Length > 0 ? gestureLeafs[gestureLeafs.Length - 1] : this;
            foreach (GesturatorLeaf l in last.leafs)
            {
                if (!under(l))
                {
                    continue;
                }
                List<GesturatorLeaf> path = new List<GesturatorLeaf>(gestureLeafs);
                path.Add(l);
                gestureLeafs = path.ToArray();
                foreach (GesturatorLeaf other in last.leafs)
                {
                    if (other != l)
                    {
                        other.setHidden();
                    }
                }
                if (last != this)
                {
                    last.setInPath();
                }
                l.selected = true;
                l.countChildByMouse();
                foreach (GesturatorLeaf sub in l.leafs)
                {
                    sub.setActual();
                }
                return;
            }
        }

        bool under(GesturatorLeaf leaf)
        {
            Vector3[] corners = new Vector3[4];
            leaf.image.rectTransform.GetWorldCorners(corners);
            Vector2 pointer = getMousePosition();
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = corners[i], b = corners[(i + 1) % 4];
                // The corners go clockwise, so a point inside is right of every edge (a hidden,
                // zero-sized leaf has none).
                if ((b.x - a.x) * (pointer.y - a.y) - (b.y - a.y) * (pointer.x - a.x) >= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the path's gesture when it is allowed; a path of no leaf or a gesture not allowed
        /// sends nothing and hides the control.
        /// </summary>
        public virtual void end()
        {
            phase = GestPhase.END;
            GesturatorLeaf last = gestureLeafs.Length > 0 ? gestureLeafs[gestureLeafs.Length - 1] : null;
            if (last == null || !last.isAllowed())
            {
                Debug.LogFormat("Gesturator: no gesture ({0})", last == null ? "no leaf" : last.getGesture() + " not allowed");
                clear();
                return;
            }
            actualGesture = last.gesture;
            gestureInt = last.getGesture();
            lastGestureDirection = gestureLeafs[0]._number;
            isnew = true;
            Debug.LogFormat("Gesturator: gesture {0}", gestureInt);
            GesturatorRecorder.record(gestureInt);
            LevelOperations.Instance.call(new Newgesture(gestureInt));
        }

        public virtual void processUsed()
        {
            clear();
        }

        public virtual void processCanceled()
        {
            clear();
        }

        void clear()
        {
            foreach (GesturatorLeaf l in leafs)
            {
                l.setHiddenImmediate();
            }
            gestureLeafs = new GesturatorLeaf[0];
            phase = GestPhase.NONE;
        }

        public void setMaxLevel(int level)
        {
            maxLevel = Mathf.Max(maxLevel, level);
        }

        public virtual Vector2 getMousePosition()
        {
            return Input.mousePosition;
        }

        /// <summary>
        /// The control's size follows the size setting.
        /// </summary>
        public void countPointSize()
        {
            gesturatorSize = GesturatorScaler.Scale;
        }

        public override int getGesture()
        {
            return 0;
        }

        public override int getLevel()
        {
            return 0;
        }

        public virtual void OnDrawGizmos()
        {
        }
    }
}

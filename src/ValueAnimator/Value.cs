/*
 * Animated values that ValAnimator's Data drives. start records the object's current state,
 * proccess blends from that state to a fixed target by context.progress, and end runs once the
 * animation is over. Each instance keeps its own original, so it carries one animation's state.
 * Several kinds look up and cache a component in start, so the animated transform needs that
 * component when the animation begins.
 */
using System;
using UnityEngine;

namespace ValueAnimator
{
    /// <summary>
    /// An animated value: start reads where it begins, proccess sets it by the animation's
    /// progress, end is called once it is over.
    /// </summary>
    public abstract class Value
    {
        public bool inited;

        /// <summary>
        /// Reading the current state here makes the animation start from wherever the object
        /// stands, not from a fixed start.
        /// </summary>
        public abstract void start(Data context);
        public abstract void proccess(Data context);
        public virtual void end(Data context) { }
    }

    /// <summary>
    /// The value kinds an AnimationValue can be set to in the inspector.
    /// </summary>
    public enum Attribute
    {
        Anchors,
        GraphicColor,
        GroupOpacity,
        TMPFontSize,
        LocalPosition,
        Offset,
        Position,
        Scale,
        ScaleUnclamped,
        Size,
        Rotation,
        MultiValue
    }

    public class Scale : Value
    {
        private Vector3 target, original;

        public Scale(Vector3 target)
        {
            this.target = target;
        }

        public override void start(Data context)
        {
            // Any target other than zero first activates an inactive object, so it can grow into
            // view. Only activeSelf is checked.
            if (target != Vector3.zero && !context.tr.gameObject.activeSelf)
            {
                context.tr.gameObject.SetActive(true);
            }
            original = context.tr.localScale;
        }

        public override void proccess(Data context)
        {
            // Lerp clamps progress to 0..1, so a curve that overshoots stops at the target.
            context.tr.localScale = Vector3.Lerp(original, target, context.progress);
        }
    }

    public class ScaleUnclamped : Value
    {
        private Vector3 target, original;

        public ScaleUnclamped(Vector3 target)
        {
            this.target = target;
        }

        public override void start(Data context)
        {
            original = context.tr.localScale;
        }

        public override void proccess(Data context)
        {
            // LerpUnclamped lets an overshooting curve pass the target. Progress 1.2 from scale 1
            // to 2 gives 2.2.
            context.tr.localScale = Vector3.LerpUnclamped(original, target, context.progress);
        }
    }

    public class Position : Value
    {
        private Vector3 target, original;

        public Position(Vector3 target)
        {
            this.target = target;
        }

        public override void start(Data context)
        {
            original = context.tr.position;
        }

        public override void proccess(Data context)
        {
            // Works in world space, while Scale and Rotation animate local values.
            context.tr.position = Vector3.Lerp(original, target, context.progress);
        }
    }

    public class Rotation : Value
    {
        private Quaternion target, original;

        public Rotation(Vector3 eulerAngles)
        {
            // The target is converted to a quaternion once. Slerp then takes the shorter arc, so a
            // target of 270 degrees about one axis turns -90.
            target = Quaternion.Euler(eulerAngles);
        }

        public override void start(Data context)
        {
            original = context.tr.localRotation;
        }

        public override void proccess(Data context)
        {
            context.tr.localRotation = Quaternion.Slerp(original, target, context.progress);
        }
    }

    public class GraphicColor : Value
    {
        private Color target, original;
        private UnityEngine.UI.Graphic graphic;

        public GraphicColor(Color target)
        {
            this.target = target;
        }

        public override void start(Data context)
        {
            // The Graphic is looked up once at start and reused every frame.
            graphic = context.tr.GetComponent<UnityEngine.UI.Graphic>();
            original = graphic.color;
        }

        public override void proccess(Data context)
        {
            graphic.color = Color.Lerp(original, target, context.progress);
        }
    }

    public class SvgColor : Value
    {
        private Color target, original;
        private SVGImporter.SVGImage image;

        public SvgColor(Color target)
        {
            this.target = target;
        }

        public override void start(Data context)
        {
            // The SVGImage is looked up at start in the same way as the Graphic above.
            image = context.tr.GetComponent<SVGImporter.SVGImage>();
            original = image.color;
        }

        public override void proccess(Data context)
        {
            image.color = Color.Lerp(original, target, context.progress);
        }
    }

    public class TMPFontSize : Value
    {
        private float target, original;
        private TMPro.TMP_Text text;

        public TMPFontSize(float target)
        {
            this.target = target;
        }

        public override void start(Data context)
        {
            text = context.tr.GetComponent<TMPro.TMP_Text>();
            original = text.fontSize;
        }

        public override void proccess(Data context)
        {
            text.fontSize = Mathf.Lerp(original, target, context.progress);
        }
    }

    public class Anchors : Value
    {
        private Vector2 targetMin, targetMax, originalMin, originalMax;
        private RectTransform tr;

        public Anchors(Vector2 min, Vector2 max)
        {
            targetMin = min;
            targetMax = max;
        }

        public override void start(Data context)
        {
            // The cast needs a RectTransform; a plain Transform throws InvalidCastException here.
            tr = (RectTransform)context.tr;
            originalMin = tr.anchorMin;
            originalMax = tr.anchorMax;
        }

        public override void proccess(Data context)
        {
            // Both corners use the same progress, so the rect moves and resizes together.
            tr.anchorMin = Vector2.Lerp(originalMin, targetMin, context.progress);
            tr.anchorMax = Vector2.Lerp(originalMax, targetMax, context.progress);
        }
    }

    public class Offset : Value
    {
        private Vector2 targetMin, targetMax, originalMin, originalMax;
        private RectTransform tr;

        public Offset(Vector2 min, Vector2 max)
        {
            targetMin = min;
            targetMax = max;
        }

        public override void start(Data context)
        {
            // Offsets are measured from the anchors, so this moves the rect's edges while the
            // anchors stay put.
            tr = (RectTransform)context.tr;
            originalMin = tr.offsetMin;
            originalMax = tr.offsetMax;
        }

        public override void proccess(Data context)
        {
            tr.offsetMin = Vector2.Lerp(originalMin, targetMin, context.progress);
            tr.offsetMax = Vector2.Lerp(originalMax, targetMax, context.progress);
        }
    }

    /// <summary>
    /// Several values animated together on the same transform.
    /// </summary>
    public class MultiValue : Value
    {
        private Value[] values;

        public MultiValue(Value[] values)
        {
            this.values = values;
        }

        public override void start(Data context)
        {
            // All members receive the same Data and so share its progress and curve. Each member
            // records its own original, in array order.
            foreach (Value v in values) v.start(context);
        }

        public override void proccess(Data context)
        {
            foreach (Value v in values) v.proccess(context);
        }

        public override void end(Data context)
        {
            foreach (Value v in values) v.end(context);
        }
    }
}

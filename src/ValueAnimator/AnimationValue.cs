/*
 * Serializable description of one animated property, turned into a runtime Value on demand.
 * SimpleAnimationValue holds an Attribute selector plus a colour, a float and a Vector4. Its
 * inspector predicates show only the field the chosen attribute reads, and getValue maps the
 * attribute to the matching Value type built from that field. AnimationValue adds the MultiValue
 * case, converting each entry of targetValues and wrapping the results in one MultiValue. Every
 * getValue call builds new objects.
 */
using System;
using UnityEngine;
using AdvancedInspector;

namespace ValueAnimator
{

    [Serializable]
    public class AnimationValue : SimpleAnimationValue
    {
        /// <summary>
        /// Shown only while attribute is MultiValue, and not read for any other attribute.
        /// </summary>
        [Inspect("InspectValues")]
        public SimpleAnimationValue[] targetValues;

        private bool InspectValues()
        {
            return attribute == Attribute.MultiValue;
        }
        /// <summary>
        /// For MultiValue, each entry is converted in array order; every other attribute falls
        /// through to the single-field mapping.
        /// </summary>
        public override Value getValue()
        {
            if (attribute == Attribute.MultiValue)
            {
                var vals = new Value[targetValues.Length];
                for (var i = 0; i < targetValues.Length; i++)
                {
                    // A SimpleAnimationValue entry that is itself set to MultiValue has no case in
                    // the base getValue, so it contributes null here.
                    vals[i] = targetValues[i].getValue();
                }
                return new MultiValue(vals);
            }
            return base.getValue();
        }
    }

    [Serializable]
    public class SimpleAnimationValue
    {
        public Attribute attribute;

        [Inspect("InspectColor")]
        public Color color;

        [Inspect("InspectFloat")]
        public float @float;

        [Inspect("InspectVector")]
        public Vector4 vector;

        private bool InspectColor()
        {
            return attribute == Attribute.GraphicColor;
        }

        private bool InspectFloat()
        {
            return attribute == Attribute.GroupOpacity || attribute == Attribute.TMPFontSize;
        }

        /// <summary>
        /// Lists every attribute that reads vector. Anchors and Offset use all four components, and
        /// the others use fewer.
        /// </summary>
        private bool InspectVector()
        {
            return attribute == Attribute.Anchors || attribute == Attribute.Rotation || attribute == Attribute.LocalPosition || attribute == Attribute.Offset || attribute == Attribute.Position || attribute == Attribute.Scale || attribute == Attribute.ScaleUnclamped || attribute == Attribute.Size;
        }

        public virtual Value getValue()
        {
            if (attribute == Attribute.Anchors)
            {
                // x and y form the first Vector2, and z and w form the second, so vector (0,0,1,1)
                // gives (0,0) and (1,1).
                return new Anchors(new Vector2(vector.x, vector.y), new Vector2(vector.z, vector.w));
            }

            if (attribute == Attribute.GraphicColor)
            {
                return new GraphicColor(color);
            }

            if (attribute == Attribute.GroupOpacity)
            {
                return new GroupOpacity(@float);
            }

            if (attribute == Attribute.TMPFontSize)
            {
                return new TMPFontSize(@float);
            }
            if (attribute == Attribute.LocalPosition)
            {
                return new LocalPostion(new Vector3(vector.x, vector.y, vector.z));
            }

            if (attribute == Attribute.Offset)
            {
                return new Offset(new Vector2(vector.x, vector.y), new Vector2(vector.z, vector.w));
            }

            if (attribute == Attribute.Position)
            {
                return new Position(new Vector3(vector.x, vector.y, vector.z));
            }

            if (attribute == Attribute.Scale)
            {
                return new Scale(new Vector3(vector.x, vector.y, vector.z));
            }

            if (attribute == Attribute.ScaleUnclamped)
            {
                return new ScaleUnclamped(new Vector3(vector.x, vector.y, vector.z));
            }

            if (attribute == Attribute.Size)
            {
                // Size takes a Vector2, so Unity's implicit Vector3-to-Vector2 conversion drops z,
                // and only x and y matter.
                return new Size(new Vector3(vector.x, vector.y, vector.z));
            }

            if (attribute == Attribute.Rotation)
            {
                return new Rotation(new Vector3(vector.x, vector.y, vector.z));
            }

            // Any attribute without a case above, MultiValue included, yields null, so the caller
            // receives no Value.
            return null;
        }

        /// <summary>
        /// Returns Attribute name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return attribute.ToString();
        }
    }
}

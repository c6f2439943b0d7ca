/*
 * One node in a tree of gesture-selection UI leaves under a GesturatorRoot. A leaf's gesture code
 * comes from getGesture, which adds its direction-adjusted number as a decimal digit to its
 * parent's code. isAllowed looks that code up in GesturatorRoot.gestures. The selected property
 * drives visuals through the root's gAnimator: deselecting hides the whole subtree, and selecting
 * scales the leaf to full or half size. setParent must run down the tree before getGesture or
 * getLevel, because both recurse through parent.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Gesturator
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(Image))]
	public class GesturatorLeaf : MonoBehaviour
	{
		[HideInInspector][NonSerialized]public UnityEngine.UI.Graphic normalImage;
		public SVGImporter.SVGAsset normal;
		public SVGImporter.SVGAsset inPath;
		public Sprite normalBitmap;
		public Sprite inPathBitmap;
		protected GesturatorRoot _gesturator;
		public int _number = 1;
		public GameObject generateLeafFromPrefab;
		/// <summary>
		/// Child leaves; Awake replaces them with the prefab's leaves when generateLeafFromPrefab
		/// is set.
		/// </summary>
		public GesturatorLeaf[] leafs;
		private GesturatorLeaf parent;
		protected Graphic _image;
		private EventTrigger trigger;
		private bool _selected = false;
		public string debugState = string.Empty;
		public int thisgesture;
		public UnityEngine.UI.Graphic hoverImage;
		[HideInInspector][NonSerialized]public Gesture gesture;

		public float angle;

		protected GesturatorRoot gesturator
		{
			get {
				// Lazily finds a GesturatorRoot in the scene; setParent overwrites this with the
				// parent's root.
				if (_gesturator == null) {
					_gesturator = GameObject.FindObjectOfType<GesturatorRoot>();
				}
				return _gesturator;
			}
			set
			{
				_gesturator = value;
			}
		}
		[AdvancedInspector.Inspect]
		public bool selected
		{
			get
			{
				return _selected;
			}
			set
			{
				if (value != _selected)
				{
					if (!value)
					{
						setHidden();
						// Deselecting cascades through all descendants, so a whole branch
						// collapses.
						foreach(GesturatorLeaf leaf in leafs)
							leaf.selected = false;
					}
					else //value == true
					{
						// The last entry of gestureLeafs is the current end of the path and shows
						// at full size; leaves earlier on the path shrink to half.
						if(gesturator.gestureLeafs.Length > 0 && gesturator.gestureLeafs[gesturator.gestureLeafs.Length-1] == this)
						{
							setActual();
						}
						else
						{
							setInPath();
						}
					}
					_selected = value;
				}
			}
		}

		public void setActual()
		{
			// Scales to 1 over 0.1 s of real time, then swaps to the normal image.
			gesturator.gAnimator.addAnimation(this.transform, new ValueAnimator.Scale(Vector3.one), 0.1f, this.setNormalImage, 0.8f, null, ValueAnimator.TimeType.RealTime);
			debugState = "actual";
		}

		public void setInPath()
		{
			gesturator.gAnimator.addAnimation(this.transform, new ValueAnimator.Scale(new Vector3(0.5f,0.5f,0.5f)), 0.1f, this.setInPathImage, 0.8f, null, ValueAnimator.TimeType.RealTime);

			debugState = "inpath";

		}

		public void setHidden()
		{
			gesturator.gAnimator.addAnimation(this.transform, new ValueAnimator.Scale(Vector3.zero), 0.1f);

			debugState = "hidden";
		}
		/// <summary>
		/// Zero-duration hide for the whole subtree. It writes _selected directly, so the selected
		/// setter's animations don't run.
		/// </summary>
		public void setHiddenImmediate()
		{
			gesturator.gAnimator.addAnimation(this.transform, new ValueAnimator.Scale(Vector3.zero), 0f);
			_selected = false;
			for (int i = 0; i < leafs.Length; i++) {
				leafs [i].setHiddenImmediate ();
			}
			debugState = "hidden";
		}

		public void setNormalImage()
		{
			hoverImage.enabled = false;
			normalImage.enabled = true;
		}

		public void setInPathImage()
		{
			hoverImage.enabled = true;
			normalImage.enabled = false;
		}

		protected void Awake()
		{
			normalImage = this.GetComponent<UnityEngine.UI.Graphic>();

			// With no hover image assigned, the first child's Graphic is used.
			if (hoverImage == null && transform.childCount > 0) {
				hoverImage = transform.GetChild (0).GetComponent<Graphic> ();
			}
			trigger = GetComponent<EventTrigger> ();

			if (generateLeafFromPrefab != null) {
				var subleafs= GameObject.Instantiate (generateLeafFromPrefab, Vector3.zero, Quaternion.identity);
				subleafs.transform.SetParent (transform);
				// The generated subtree becomes the first child, doubled in scale and centred on
				// this leaf, and its leaves become this leaf's children.
				subleafs.transform.SetAsFirstSibling ();
				subleafs.name = transform.name + " subleafs";
				leafs = subleafs.GetComponentsInChildren<GesturatorLeaf> ();
				subleafs.transform.rotation = transform.rotation;
				subleafs.transform.localScale = new Vector3 (2f, 2f, 2f);
				subleafs.transform.localPosition = Vector3.zero;
			}

			if (gesturator != null && gesturator.gAnimator != null) {

				// Leaves start collapsed at scale zero until they are selected.
				gesturator.gAnimator.addAnimation (this.transform, new ValueAnimator.Scale (Vector3.zero), 0f);
			}
		}
		public UnityEngine.UI.Graphic image
		{
			get
			{
				if (_image == null)
				{
					_image = this.GetComponent<UnityEngine.UI.Graphic>();
				}
				return _image;
			}
		}
		public void setParent(GesturatorLeaf gl)
		{
			this.parent = gl;
			this.gesturator = gl.gesturator;
			gesturator.setMaxLevel (getLevel () + 1);
			foreach( var leaf in leafs)
				leaf.setParent(this);
		}
		public virtual bool isAllowed () {
			if (gesturator != null) {
				var ges = getGesture ();
				// The cached Gesture is reused while its code still matches. Otherwise, only an
				// allowed entry with this code is taken, so a disallowed or missing code returns
				// false and leaves the cache as it was.
				if (gesture == null || gesture.gesture != ges) {
					for (int i = 0; i < GesturatorRoot.gestures.Length; i++) {
						if (GesturatorRoot.gestures [i].gesture == ges && GesturatorRoot.gestures [i].isAllowed) {
							gesture = GesturatorRoot.gestures [i];
							return gesture.isAllowed;
						}
					}
					return false;
				} else {
					return gesture.isAllowed;
				}
			} else {
				return false;
			}
		}
		public virtual int getGesture()
		{
			// Example: a parent code of 1 and number 3 give 3 + 10*1 = 13, and a child of that
			// leaf with number 2 gets 2 + 10*13 = 132.
			return (number + 10 * parent.getGesture ());
		}
		/// <summary>
		/// Stores in angle the direction from this leaf's centre to the pointer, clockwise from up
		/// in degrees. Acos of the normalized y gives 0 to 180, and the left half is mirrored.
		/// Example: pointer to the right gives 90, pointer to the left gives 270.
		/// </summary>
		public void countChildByMouse(){
			// get the children corners world coordinates
			Vector3[] corners = new Vector3[4];
			image.rectTransform.GetWorldCorners (corners);

			//count the middle of the child
			Vector2 childMiddle = Vector3.Lerp (Vector3.Lerp (corners [0], corners [2], 0.5f), Vector3.Lerp (corners [1], corners [3], 0.5f), 0.5f);

			Vector2 mousePosition = gesturator.getMousePosition ();

			Vector2 mouseVector = mousePosition - childMiddle;

			angle = Mathf.Acos (mouseVector.normalized.y) * Mathf.Rad2Deg;
			if (mouseVector.x < 0) {
				angle = 360 - angle;
			}
		}
		/// <summary>
		/// With direction 1 the numbering is mirrored. For direct children of the root, 1 stays 1
		/// and others become 10-n (3 becomes 7). Deeper leaves become 4-n (1 and 3 swap, 2 stays
		/// 2).
		/// </summary>
		public int number
		{
			get
			{
				int n = _number;
				if (gesturator.direction == 1) {
					if (parent == gesturator) {
						n = n == 1 ? n : 10 - n;
					} else {
						n = 4-n;
					}
				}
				return  n ;
			}
		}

		public virtual int getLevel()
		{
			return this.parent.getLevel()+1;
		}
	}
}

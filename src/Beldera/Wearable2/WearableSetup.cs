/*
 * Holds the shared wearable layers and flattens a reference hierarchy into name and path pairs
 * that spawnable parts use to choose a parent transform. GetReferenceStructure walks the reference
 * object's transforms depth first and stores the list in _struct. afterLoad is raised each time
 * the asset is deserialized.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Beldera.Wearable2
{
	[System.Serializable]
	public class StructureItem
	{
		public string name;
		public string pathName;

		public StructureItem(string name, string pathName)
		{
			this.name = name;
			this.pathName = pathName;
		}

		public override string ToString()
		{
			return name;
		}
	}

	[CreateAssetMenu(fileName = "Wearable setup", menuName = "Beldera/Wearable 2/global setup")]
	public class WearableSetup : ScriptableObject, ISerializationCallbackReceiver
	{
		public GameObject refernceStructure;

		[SerializeField]
		public Layer[] layers;

		public UnityEngine.Events.UnityEvent afterLoad = new UnityEngine.Events.UnityEvent();

		string lastStruct = string.Empty;
		List<StructureItem> _struct;
		public List<StructureItem> GetReferenceStructure()
		{

			if ((_struct == null) || !lastStruct.Equals(refernceStructure.name))
			{
				_struct = new List<StructureItem>();
				AddToDict(refernceStructure.transform, string.Empty);
			}

			return _struct;
		}

		void AddToDict(Transform tr,string prefix, int deep = 0)
		{
			_struct.Add(new StructureItem(tr.name, prefix + tr.name));
			for (int i = 0; i < tr.childCount; i++)
			{
				// Direct children of the root get no root prefix, so root R with child A and
				// grandchild B yields R, A and A/B. The child paths are therefore relative to the
				// root, as Transform.Find on it expects.
				if (deep == 0) AddToDict(tr.GetChild(i), prefix,deep + 1);
				else AddToDict(tr.GetChild(i), prefix + tr.name + "/", deep + 1);
			}
		}

		public void OnBeforeSerialize()
		{

		}

		public void OnAfterDeserialize()
		{
			afterLoad.Invoke();
		}
	}
}

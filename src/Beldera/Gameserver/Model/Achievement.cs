/*
 * Serializable achievement definition; steps defaults to 1, and ToString gives "key - name", such
 * as "win - Winner".
 */
using SVGImporter;
using UnityEngine;
using System;
using Beldera.Gameserver.Model;

namespace Beldera.Gameserver.Model
{
	[Serializable]
	public class Achievement
	{
		public string key;
		public string name;
		public string desc;
		public SVGAsset icon;
		public int steps = 1;


		public override string ToString()
		{
			return key + " - " + name;
		}
	}
}

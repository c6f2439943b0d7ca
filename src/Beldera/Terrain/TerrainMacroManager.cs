/*
 * Holds named terrain patterns and checks them against the predicted ring of column heights. A
 * TerrainMacro keeps a pattern string and lazily turns it into TerrainCondition pairs through
 * TerrainMatcher.parseTerrain. TerrainMacroManager exposes an inspector list of macros and
 * registers itself as the instance when constructed. TerrainMatcher compares a parsed condition
 * array with consecutive columns from a terrain scanner, starting at a step and walking in a
 * direction, and measures each height against a baseline column.
 */
using Beldera;
using Beldera.Terrain;
using UnityEngine;

namespace Beldera.Terrain
{
    public class TerrainMacroManager : PrefabSetup<TerrainMacroManager>
    {
        [AdvancedInspector.Collection(AlwaysExpanded = true)]
        public TerrainMacro[] macros;

        public TerrainMacroManager()
        {
            // Sets the inherited _instance at construction time rather than in a Unity callback.
            _instance = this;
        }
    }
    
	[System.Serializable]
	public class TerrainMacro
	{
		public string name;
		public string terrain;
		/// <summary>
		/// Kept out of serialization, so after loading the cache is rebuilt from the terrain string
		/// on first read.
		/// </summary>
		[System.NonSerialized]
		TerrainCondition[] _parsedTerrain;
		[HideInInspector]
		public TerrainCondition[] parsedTerrain
		{
			get
			{
				// The string is parsed once and then cached. Later edits to terrain are not
				// reflected until generate() runs again.
				if (_parsedTerrain == null)
				{
					_parsedTerrain = TerrainMatcher.parseTerrain(terrain);
				}
				return _parsedTerrain;
			}
		}
		public TerrainMacro(string name, string terrain)
		{
			this.name = name;
			this.terrain = terrain;
		}
		public TerrainMacro()
		{

		}
		public override string ToString()
		{
			return name + " (" + terrain + ")";
		}
        public void generate()
        {
            _parsedTerrain = TerrainMatcher.parseTerrain(terrain);
        }
        [AdvancedInspector.Inspect]
        public string parsedResult
        {
            // Calls generate() first so the inspector always shows the current string. Each pair
            // adds "mode threshold, ", so "=2>1" gives "Equals 2, Greater 1, ". The result is
            // empty when terrain is null or shorter than two characters.
            get
            {
                generate();
                string res = string.Empty;
                if(parsedTerrain == null)
                {
                    return res;
                }
                for(int i = 0; i < parsedTerrain.Length; i++)
                {
                    res += (parsedTerrain[i].mode + " " + parsedTerrain[i].treshold + ", ");
                }
                return res;
            }
        }
    }

	public class TerrainMatcher
	{
        PredictionCircleTerrainScanner ts;
        CollisionResolver col;
        MotionControl mc;

        public TerrainMatcher(PredictionCircleTerrainScanner ts, CollisionResolver col,MotionControl mc)
        {
            this.ts = ts;
            this.col = col;
            this.mc = mc;
        }

        /// <summary>
        /// Returns the index of the first Equals condition, which testTerrain can use as its
        /// baseline column. It falls back to 0 for a null array or when no Equals exists, so those
        /// cases look the same as a match at index 0.
        /// </summary>
        public int refHeight(TerrainCondition[] condition) 
        {
            if (condition == null)
            {
                return 0;
            }

            for (int i = 0; i < condition.Length; ++i)
            {
                if (condition[i].mode == ConditionMode.Equals)
                {
                    return i;
                }
            }
            return 0;
        }

		/// <summary>
		/// Reads the string as mode/digit pairs. Even characters pick the mode: '=', '&gt;' and
		/// '&lt;' map to their modes and anything else to NotEqual. Odd characters give the
		/// threshold as char code minus 48, so '0' to '9' map to 0 to 9. For example,
		/// "=2&gt;1&lt;3" yields three conditions. An odd length drops the trailing character.
		/// </summary>
		public static TerrainCondition[] parseTerrain(string terrain)
        {
            if (terrain == null || terrain.Length < 2)
            {
                return null;
            }
            TerrainCondition[] res = new TerrainCondition[terrain.Length / 2];
            for (int i = 0; i < res.Length * 2; i++)
            {
                if ((i % 2) == 0)
                {
                    res[i / 2].mode = (terrain[i] == '=') ? ConditionMode.Equals : (terrain[i] == '>') ? ConditionMode.Greater : (terrain[i] == '<') ? ConditionMode.Less : ConditionMode.NotEqual;
                }
                else
                {
                    res[i / 2].treshold = (int)(terrain[i]) - 48;
                }
            }
            return res;

        }
		/// <summary>
		/// Succeeds only if every condition holds at columns start, start+direction,
		/// start+2*direction and so on, wrapped by normalizeStep. With absoluteReference,
		/// heightReference is itself the baseline height. Otherwise it is an index, and the
		/// baseline is that column's height minus its threshold, so that column measures exactly
		/// its threshold. Example: conditions "=1&gt;0", heightReference 0, column heights 5 then 7
		/// give minimum 4 and checked heights 1 and 3, so both pass.
		/// </summary>
		public bool testTerrain(int start, int heightReference, TerrainCondition[] condition, int direction, bool absoluteReference = false, bool terrainWhenStateStart = false)
        {
			// Chooses the snapshot taken when the state started, or the live prediction. Both are
			// indexed by normalized step.
			int[] terrain = terrainWhenStateStart ? ts.predictedTerrainOnStateStart : ts.predictedTerrain;
			int minimum = absoluteReference ? heightReference : terrain[CollisionResolver.normalizeStep(start + direction * heightReference)] - condition[heightReference].treshold;
            for (int i = 0; i < condition.Length; i++)
            {
				int checkedHeight = terrain[CollisionResolver.normalizeStep(start + direction * i)] - minimum;
                if (condition[i].mode == ConditionMode.Equals && 
					checkedHeight != condition[i].treshold)
                {
                    return false;
                }
                if (condition[i].mode == ConditionMode.Greater && 
					checkedHeight <= condition[i].treshold)
                {
                    return false;
                }
                if (condition[i].mode == ConditionMode.Less && 
					checkedHeight >= condition[i].treshold)
                {
                    return false;
                }
                if (condition[i].mode == ConditionMode.NotEqual && 
					checkedHeight == condition[i].treshold)
                {
                    return false;
                }
            }
            return true;
        }
	}

	[System.Serializable]
	public struct TerrainCondition
	{
		public ConditionMode mode;
		public int treshold;
		public override string ToString()
		{
			return mode.ToString() + " " + treshold;
		}
	}

}

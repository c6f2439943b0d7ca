/*
 * Blends between visual scenes as LevelStats.maxfloor, plus a debug offset, crosses level starts.
 * The chosen level's scene becomes the target. countActualState advances a 0 to 1 blend each frame
 * while the target and actual scenes differ, and lerp applies that blend to cube colours,
 * materials, background, fog and ambient particles. On the first frame of a transition, Update
 * also applies the level's speeds, awards the previous level's achievement, swaps scene parts and
 * switches music. actualScene holds the blended result that other code reads through getMaterial.
 */
using UnityEngine;
using AdvancedInspector;

public class SceneSet : Singleton<SceneSet,DestroyOnLoad>
{
	public int debugFloorOffset;

	public Scene[] scenes;
	public SceneLevel[] levels;
	public SceneLevel ActualLevel
	{
		get { return levels[levelId]; }
	}

	public int numOfColors = 5;

	public Material defMaterial;
	public Material transparentMaterial;

	[System.Serializable]
	public struct Scene
	{
		public string name;
		public Color mainColor;
		public Color[] cubeColors;

		SceneSet _sceneSet;

		public int backgroundId;
		public Color background;
		public Color fogColor;

		public int musicId;

		public AmbientParticle ambientParticles;

		public ScenePart[] sceneParts;

		public Material getMaterial()
		{
			// The upper bound is exclusive for ints, so Length lets every colour index be picked.
			int index = Random.Range(0, cubeColors.Length);
			return getMaterial(index);
		}

		public Material getMaterial(int index)
		{
			// index must be below numOfColors, the length of cubeMaterials. For actualScene,
			// cubeColors.Length equals numOfColors, so the random pick stays in range.
			return sceneSet.cubeMaterials[index];
		}

		public Material getTransparentMaterial()
		{
			// Keeps the material's alpha but takes its RGB from the first cube colour. The shared
			// material changes for every user.
			float alpha = sceneSet.transparentMaterial.color.a;
			var col = cubeColors[0];
			col.a = alpha;

			sceneSet.transparentMaterial.color = col;
			return sceneSet.transparentMaterial;
		}

		public override string ToString()
		{
			return name;
		}

		public SceneSet sceneSet
		{
			get
			{
				if (_sceneSet == null) _sceneSet = SceneSet.Instance;
				return _sceneSet;
			}
		}
	}

	[System.Serializable]
	public struct SceneLevel
	{
		public float start;
		public int sceneId;
		public string achievementKey;

		public float spawnSpeed;
		public float terrainSpeed;

		public int resurrectPrice;
	}

	public Scene actualScene;


	public float lerpSpeed = 1;

	[Group("test")]
	public int sceneToSet;

	Material[] cubeMaterials;


	int actualSc;
	float lerpSc;
	float lastLerpSc;
	int targetSc = 1;

	int levelId;

	int state = -10;

	BackgroundAnimator2 backgroundAnimator;

	void OnEnable()
	{
		if(!Application.isEditor) debugFloorOffset = 0;

		actualScene.cubeColors = (Color[])scenes[actualSc].cubeColors.Clone();
		playerTr = Level.Instance.player.transform;

		// Pads the palette to numOfColors by cycling it; for example, 3 colours with numOfColors 5
		// give c0, c1, c2, c0, c1.
		actualScene.cubeColors = new Color[numOfColors];
		for (int i = 0; i < numOfColors; i++)
		{
			actualScene.cubeColors[i] = scenes[actualSc].cubeColors[i % scenes[actualSc].cubeColors.Length];
		}

		cubeMaterials = new Material[numOfColors];
		updateMaterialColors2();

		backgroundAnimator = FindObjectOfType<BackgroundAnimator2>();

		if (Application.isPlaying)
		{
			TimeScaler.setForceTime(1);
			Time.fixedDeltaTime = 0.02f;
		}

		// Both start on the first level's scene, so no transition is running. countActualState
		// then picks the target from the floor.
		actualSc = levels[0].sceneId;
		targetSc = levels[0].sceneId;

		countActualState();
		lerp();
	}


	void Start()
	{
		countActualState();
		lerp();

		backgroundAnimator.SetSimpleShader();

		var music = BlendingMusic.Instance;
		if (music != null) music.SetPitch(1);

	}

	public void updateMaterialColors()
	{
		for (int i = 0; i < numOfColors; i++)
		{
			// Materials are created once from defMaterial and afterwards only recoloured.
			if (cubeMaterials[i] == null)
			{
				cubeMaterials[i] = new Material(defMaterial);
			}

			cubeMaterials[i].color = actualScene.cubeColors[i % actualScene.cubeColors.Length];

		}
	}

	public void updateMaterialColors2()
	{
		// Only the first four blended colours feed defMaterial. The modulo keeps indexes valid
		// when fewer colours exist.
		defMaterial.SetColor("_Color", actualScene.cubeColors[0 % actualScene.cubeColors.Length]);
		defMaterial.SetColor("_Color2", actualScene.cubeColors[1 % actualScene.cubeColors.Length]);
		defMaterial.SetColor("_Color3", actualScene.cubeColors[2 % actualScene.cubeColors.Length]);
		defMaterial.SetColor("_Color4", actualScene.cubeColors[3 % actualScene.cubeColors.Length]);
	}

	int lastLerpAtFrame;

	void Update()
	{
		countActualState();

		if (lastLerpSc != lerpSc)
		{
			// lerp did not run on the previous frame, so this is the first frame of a transition.
			// One-time changes happen only here.
			if (lastLerpAtFrame + 1 != Time.frameCount)
			{
				backgroundAnimator.SetAnimationShader();

				Level.Instance.spawnSpeed = levels[levelId].spawnSpeed;
				TimeScaler.Instance.terrainTimeScale = levels[levelId].terrainSpeed;

				// Entering level i awards the achievement of level i-1, if it has one.
				if ((levelId > 0) && (!string.IsNullOrEmpty(levels[levelId - 1].achievementKey)))
				{
					LevelStats.Instance.AddAchievement(levels[levelId - 1].achievementKey);
				}

				for (int i = 0; i < scenes[targetSc].sceneParts.Length; i++)
				{
					scenes[targetSc].sceneParts[i].show();
				}

				for (int i = 0; i < scenes[actualSc].sceneParts.Length; i++)
				{
					scenes[actualSc].sceneParts[i].hide();
				}

				var music = BlendingMusic.Instance;
				if (music != null) music.SwitchToId(scenes[targetSc].musicId);
			}
			lerp();
		}
		else
		{
			// On the frame after the last blend step, the background returns to the simple shader.
			if (lastLerpAtFrame + 1 == Time.frameCount) backgroundAnimator.SetSimpleShader();
		}

		lastLerpSc = lerpSc;
	}


	[Inspect]
	[Group("test")]
	public void setScene()
	{
		// Test helper: it re-runs initialization, then jumps both scenes to sceneToSet at blend 1.
		// The next countActualState resets the blend to 0, and the floor-based target is not
		// recomputed until the floor changes.
		OnEnable();
		Start();
		targetSc = sceneToSet;
		actualSc = sceneToSet;
		lerpSc = 1;
		lerp();
	}

	void countActualState()
	{
		if (state != LevelStats.Instance.maxfloor + debugFloorOffset)
		{
			state = LevelStats.Instance.maxfloor + debugFloorOffset;
			int sceneId = targetSc;
			// Scans from the last level down and takes the first whose start is below state, so
			// levels must be in ascending start order. For example, starts 0, 10, 25 with state 12
			// select level 1. If none matches, targetSc and levelId stay unchanged.
			for (int i = levels.Length - 1; i >= 0; i--)
			{
				if (state > levels[i].start)
				{
					sceneId = levels[i].sceneId;
					levelId = i;
					break;
				}
			}
			targetSc = sceneId;
		}

		if (targetSc != actualSc)
		{
			// With lerpSpeed 1 and TimeScaler.enviromentDeltaTime 0.02 per frame, a transition
			// takes 50 frames.
			lerpSc += lerpSpeed * TimeScaler.enviromentDeltaTime;
		}

		// At 1 the target becomes the actual scene and the blend resets to 0. lerpSc is not
		// clamped, so any overshoot past 1 is dropped.
		if (lerpSc >= 1)
		{
			actualSc = targetSc;
			lerpSc = 0;
		}
	}

	void lerp()
	{
		actualScene.name = scenes[actualSc].name;
		for (int i = 0; i < numOfColors; i++)
		{
			// Palettes of different lengths are cycled by modulo, so every one of the numOfColors
			// slots has a from colour and a to colour.
			actualScene.cubeColors[i] = Color.Lerp(scenes[actualSc].cubeColors[i % scenes[actualSc].cubeColors.Length], scenes[targetSc].cubeColors[i % scenes[targetSc].cubeColors.Length], lerpSc);
		}

		actualScene.mainColor = Color.Lerp(scenes[actualSc].mainColor, scenes[targetSc].mainColor, lerpSc);


		backgroundAnimator.actualBg = scenes[actualSc].background;
		backgroundAnimator.targetBg = scenes[targetSc].background;

		backgroundAnimator.actualFog = scenes[actualSc].fogColor;
		backgroundAnimator.targetFog = scenes[targetSc].fogColor;

		// Particles cross-fade: the target's amount rises with the blend while the actual scene's
		// falls; for example, at 0.3 they get 0.3 and 0.7.
		if (scenes[targetSc].ambientParticles != null) scenes[targetSc].ambientParticles.setAmount(lerpSc);
		if (scenes[actualSc].ambientParticles != null) scenes[actualSc].ambientParticles.setAmount(1 - lerpSc);


		backgroundAnimator.bgLerp = lerpSc;
		backgroundAnimator.animate();

		updateMaterialColors();
		updateMaterialColors2();


		// Recorded so Update can tell whether a blend step ran on the previous frame.
		lastLerpAtFrame = Time.frameCount;
	}

	public float endGameSoundPitch = 0.9f;

	Transform playerTr;
}

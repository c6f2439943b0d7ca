/*
 * Plays a trick preview in the menu. Pooled cubes rise one by one to form a terrain. The
 * character, moved under the preview start point with the preview controller, is triggered with
 * the trick name and moves until its local z passes previewEndZ. At that point the preview ends
 * and the cubes sink. A request made during a preview is queued, and a different trick slides the
 * current one away fast. InvokeRepeating loops raise and sink the cubes, and stored actions chain
 * each step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Beldera.Terrain;
using ValueAnimator;
using TMPro;
using UnityEngine.Events;
using AdvancedInspector;

[Serializable]
public class PreviewStartEvent : UnityEvent<string>{

}

[RequireComponent(typeof(GameObjectInstanceManager))]
public class TrickPreview : MonoBehaviour {
        
    private bool terrainSpawned = false;
    /// <summary>
    /// Cubes that have risen, kept in rising order; hideCube sinks them oldest first.
    /// </summary>
    private List<GameObject> usedCubes = new List<GameObject>();
    /// <summary>
    /// Cubes placed but not yet risen; showCube consumes them from the front.
    /// </summary>
    private List<GameObject> cubesToShow = new List<GameObject>();
    private Vector2[] actualTerrain;
    private GameObjectInstanceManager cubesManager;
    private Transform characterTransform;
    public RuntimeAnimatorController menuController;
    public RuntimeAnimatorController trickPreviewController;
    public Animator characterAnimator;
    /// <summary>
    /// Tracks which controller and parent the character has; switching to menu mode ends a running
    /// preview in Update.
    /// </summary>
    private State state = State.MenuMode;
    public float previewEndZ = 6f;

    [Group("Debug", Priority = -1)]
    public Vector2[] debugTerrain;
    [Group("Debug", Priority = -1)]
    public string debugTrickName;

    [Inspect,Group("Debug",Priority = -1)]
    public void debugShowPreview()
    {
        previewTrick(debugTrickName, debugTerrain);
    }

    [Inspect, Group("Debug", Priority = -1)]
    public void debugShowTerrain()
    {
        buildTerrain(debugTerrain);
    }

    public Transform menuPoint;
    public Transform previewStartPoint;

    public UnityEvent onPreviewEnd = new UnityEvent();
    public ValAnimator animator;

    private Vector3 initPosition;

    public PreviewStartEvent onPreviewStart = new PreviewStartEvent();
    public string fastPreviewChangeSound = "guiMove";

    public enum State{
        MenuMode,PreviewMode
    }

    public float cubeAnimationDuration = 0.5f;
    public float pauseBetweenCubes = .1f;
    public float fastHideLength = 7;
    public float fastHideSpeed = 0.3f;

    static TrickPreview _instance;
    public static TrickPreview instance
    {
        get { return _instance; }
    }

	private void OnEnable () {
        cubesManager = GetComponent<GameObjectInstanceManager>();
        characterTransform = characterAnimator.gameObject.transform;
        _instance = this;
    }
    private void Start()
    {
        // Captured so HideFast can return the preview to its starting place after sliding it away.
        initPosition = transform.position;
    }
    Vector2[] waitingTerrain;

    void Update()
    {

        // A switch to menu mode stops the preview without firing onPreviewEnd or hiding the
        // terrain.
        if (inPreview && state == State.MenuMode)
        {
            inPreview = false;
        }
        if (inPreview)
        {
            if (characterTransform.localPosition.z > previewEndZ)
            {
                inPreview = false;
                onPreviewEnd.Invoke();
                hideTerrain();
                // The queued preview calls buildTerrain while the old terrain is still flagged, so
                // it is built only after the old cubes have sunk.
                if (!waitingPreview.Equals(string.Empty))
                {
                        
                    previewTrick(waitingPreview, waitingTerrain);
                    waitingPreview = string.Empty;
                    waitingTerrain = null;                    
                }
            }
        }
        if (inPreview)
        {
            // Feeds the character's z progress into the animator's "position" parameter every
            // frame of the preview.
            characterAnimator.SetFloat("position", characterTransform.localPosition.z);
        }
    }
    bool inPreview = false;
    string actualName;


    public void previewTrick(string name)
    {
        // An empty terrain spawns no cubes; the first showCube tick, after one pause, starts the
        // character.
        previewTrick(name, new Vector2[] { });
    }
        
    string waitingPreview = string.Empty;
    
    public void previewTrick(string name, Vector2[] terrain)
    {
        // Only the latest request is queued; an earlier queued one is overwritten.
        if (inPreview)
        {
            waitingPreview = name;
            waitingTerrain = terrain;
            // Asking again for the trick that is playing just queues a replay after it ends,
            // without the fast hide.
            if (!actualName.Equals(name))
            {
                this.HideFast();
            }
            return;
        }
        actualName = name;
        onPreviewStart.Invoke(name);
        if (state != State.PreviewMode)
        {
            prepareCharacterForPreview();
        }
        actionAfterTerrainShow = () =>
        {
            characterAnimator.SetTrigger(name);
            inPreview = true;
            Vector2 startHeight = GetPlayerStartHeight(terrain);
            // The character stands on the leftmost column when that column lies at x ≤ -4. For
            // example, cubes at x = -5.5 with y 0 and 1 give (-5.5, 2), so the character starts at
            // (0,2,0); otherwise it starts at zero.
            characterTransform.localPosition = terrain.Length > 0 && startHeight.x <= -4 ? new Vector3(0, startHeight.y, 0) : Vector3.zero;
            characterTransform.localRotation = Quaternion.identity;
        };
        buildTerrain(terrain);
    }


    Vector2 GetPlayerStartHeight(Vector2[] terrain)
    {
        // The minimum starts at 100 and the height at 0, so an empty terrain yields (100, 0) and a
        // height below 0 is never returned.
        float min = 100;
        foreach (Vector2 pos in terrain)
        {
            min = Mathf.Min(pos.x, min);
        }
        float max = 0;
        foreach(Vector2 pos in terrain)
        {
            if (pos.x == min)
            {
                max = Mathf.Max(max, pos.y + 1);
            }
        }
        return new Vector2(min, max);
    }


    [Inspect]
    public void prepareCharacterForPreview()
    {
        this.characterAnimator.runtimeAnimatorController = trickPreviewController;
        this.characterTransform.SetParent(previewStartPoint);
        this.characterTransform.localPosition = Vector3.zero;
        this.characterTransform.localRotation = Quaternion.identity;
        this.state = State.PreviewMode;
    }
    [Inspect]
    public void prepareCharacterForMenu()
    {
        this.characterAnimator.runtimeAnimatorController = menuController;
        this.characterTransform.SetParent(menuPoint);
        this.characterTransform.localPosition = Vector3.zero;
        this.characterTransform.localRotation = Quaternion.identity;
        this.state = State.MenuMode;
    }

    public void HideFast()
    {

        SoundEffectPlayer.Instance.play(this.fastPreviewChangeSound);
        // Slides the preview left by fastHideLength over fastHideSpeed seconds of real time, then
        // clears it in the callback.
        animator.addAnimation(this.transform, new Position(transform.position - this.transform.right * fastHideLength), fastHideSpeed, () => {
            inPreview = false;
            cubeAnimationDurationCache = cubeAnimationDuration;
            // A zero duration makes every cube sink instantly inside this loop; the saved value is
            // restored afterwards.
            this.cubeAnimationDuration = 0;
            // The count is read before the loop because each hideCube call removes one cube from
            // usedCubes.
            for (int i = usedCubes.Count, j = 0; j < i; j++)
            {
                hideCube();
            }
            this.cubeAnimationDuration = cubeAnimationDurationCache;
            this.transform.position = initPosition;
            characterTransform.localPosition = new Vector3(0, 0, 20);
            // inPreview is already false here, so Update will not also start the queued preview.
            if (!waitingPreview.Equals(string.Empty))
            {

                previewTrick(waitingPreview, waitingTerrain);
                waitingPreview = string.Empty;
                waitingTerrain = null;
            }
        }, 1, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.RealTime);
    }

    public void buildTerrain(Vector2[] terrain)
    {        
        // Only one terrain exists at a time: a new build waits until the current cubes have sunk,
        // then runs again.
        if (terrainSpawned)
        {
            actionAfterTerrainHide = () => { this.buildTerrain(terrain); };
            this.hideTerrain();
            return;
        }
        for( int i = 0; i < terrain.Length; i++)
        {
            Transform instance = cubesManager.get();
            Transform t = instance.transform;
            // Cubes are placed 3 units below their target, and showCube raises each by 3. A point
            // (1,2) is placed at (1,-1,0) and ends at (1,2,0).
            t.localPosition = new Vector3(terrain[i].x, terrain[i].y - 3, 0);
            instance.gameObject.SetActive(true);
            cubesToShow.Add(instance.gameObject);
            
        }
        // Set before the cubes rise, so a build requested mid-rise goes through hideTerrain.
        terrainSpawned = true;
        // One cube rises every pauseBetweenCubes seconds, starting after one pause.
        InvokeRepeating("showCube", pauseBetweenCubes, pauseBetweenCubes);
    }
    [Inspect]
    public void hideTerrain()
    {
        // Cancelled first so repeated calls do not stack several hiding loops; a terrain still
        // rising stops, and its cubes still waiting to rise are put away.
        this.CancelInvoke("hideCube");
        this.CancelInvoke("showCube");
        cubesToShow.ForEach(c => c.SetActive(false));
        cubesToShow.Clear();
        InvokeRepeating("hideCube", pauseBetweenCubes, pauseBetweenCubes);
    }

    

    void hideCube()
    {
        if(usedCubes.Count > 0)
        {
            // The cube is captured because usedCubes[0] changes after RemoveAt; the cube is
            // deactivated when its own sink finishes.
            GameObject cube = this.usedCubes[0];
            animator.addAnimation(this.usedCubes[0].transform, new ValueAnimator.Position(usedCubes[0].transform.position - Vector3.up * 3), cubeAnimationDuration, () =>
            {
                cube.SetActive(false);
            }, 1, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.RealTime);
            usedCubes.RemoveAt(0);
        }
        else
        {
            // When no risen cubes remain, the loop stops, the terrain flag clears, and any pending
            // action runs once before it is cleared.
            CancelInvoke("hideCube");
            terrainSpawned = false;
            if (actionAfterTerrainHide != null)
            {
                actionAfterTerrainHide();
                actionAfterTerrainHide = null;
            }
        }
    }



    Action actionAfterTerrainHide;
    Action actionAfterTerrainShow;

    void showCube()
    {
        if(cubesToShow.Count > 0)
        {
            GameObject cube = cubesToShow[0];
            animator.addAnimation(cubesToShow[0].transform, new ValueAnimator.LocalPostion(cubesToShow[0].transform.localPosition+Vector3.up*3),cubeAnimationDuration, null, 0, AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.RealTime);
            usedCubes.Add(cubesToShow[0]);
            cubesToShow.RemoveAt(0);
        }
        else
        {
            // When all cubes have risen, the loop stops and the stored action starts the
            // character, once.
            CancelInvoke("showCube");
            terrainSpawned = true;
            if (actionAfterTerrainShow != null)
            {
                actionAfterTerrainShow();
                actionAfterTerrainShow = null;
            }
        }
    }
    float cubeAnimationDurationCache;

    /// <summary>
    /// Turns parsed terrain conditions into cube positions. Each condition sets a column height:
    /// its threshold for Equals, threshold+1 for Greater, and threshold-1 otherwise. Heights are
    /// shifted so the lowest becomes 0. Columns are centred by subtracting half the count, and the
    /// first column is copied to four extra columns on its left. For example, Equals 1, Greater 1
    /// and Less 1 give heights 1, 2 and 0. That yields one cube at x = -1.5 and at -2.5 through
    /// -5.5, two cubes at -0.5, and none at 0.5.
    /// </summary>
    public Vector2[] getTerrainFromString(string terrain)
    {
        TerrainCondition[] conditions = TerrainMatcher.parseTerrain(terrain);
        List<Vector2> positions = new List<Vector2>();
        List<int> maxHeights = new List<int>();
        for (int i = 0; i < conditions.Length; i++)
        {
            maxHeights.Add(conditions[i].mode == ConditionMode.Equals ? conditions[i].treshold : conditions[i].mode == ConditionMode.Greater ? conditions[i].treshold + 1 : conditions[i].treshold - 1);
        }
        int minHeightOffset = -Mathf.Min(maxHeights.ToArray());
        
        float centerOffset = maxHeights.Count / 2f;
        for (int i = 0; i < maxHeights.Count; i++)
        {
            for (int j = 0; j < maxHeights[i] + minHeightOffset; j++)
            {
                positions.Add(new Vector2(i - centerOffset, j));
                if(i == 0)
                {
                    for(int k = 1; k <= 4; k++)
                    {
                        positions.Add(new Vector2(i - centerOffset-k, j));
                    }
                }
            }
        }
        return positions.ToArray();
    }

}

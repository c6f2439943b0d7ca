/*
 * Drives the menu through named operations. Each Operation pairs a MenuOperation value with a
 * UnityEvent, and InvokeOperation runs the first match whether it is called from code, from a
 * string name or from the inspector state selector. The component also records the current view
 * name and the operation used for going back, both set by events and read elsewhere. It starts
 * level loading with a progress image and plays Animation clips forward, reversed or at a given
 * speed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using AdvancedInspector;
using ValueAnimator;
using Levels;

[ExecuteInEditMode]
public class MenuOperations : MonoBehaviour {

    [Inspect,Group("State selector")]
    public MenuOperation state;
    public Operation[] operations;
    public GameObject levelSelect, about, home;
    public MenuCameraPositioner cameraPositioner;
    public Image fillProgress;
    public string viewName = "home";
    public MenuOperation backOperation = MenuOperation.HomeShow;
    public UnityEvent onGameStart = new UnityEvent();

    

    [Inspect, Group("State selector")]
    public void setToState()
    {
        InvokeOperation(state);
    }

    public void InvokeOperation(MenuOperation operation)
    {
        for (int i = 0; i < operations.Length; i++)
        {
            if (operations[i].name.Equals(operation))
            {
                // In edit mode every persistent listener is switched to EditorAndRuntime;
                // otherwise listeners set to runtime only would not fire when the inspector button
                // is used.
                if (!Application.isPlaying)
                {
                    for (int j = 0; j < operations[i].actions.GetPersistentEventCount(); j++)
                    {
                        operations[i].actions.SetPersistentListenerState(j, UnityEventCallState.EditorAndRuntime);
                    }
                }
                operations[i].actions.Invoke();
                // Stops at the first match, so a later entry with the same name never runs.
                return;
            }
        }
        Debug.LogErrorFormat("Operation with name {0} not found", operation);
        
    }

    public void InvokeOperation(string operation)
    {
        // Enum.Parse throws when the string is not a member name of MenuOperation.
        MenuOperation op = (MenuOperation)System.Enum.Parse(typeof(MenuOperation), operation);
        InvokeOperation(op);
    }

	void Start () {
        // Restores a time scale of 1 and a physics step of 0.016 s, about 60 steps per second,
        // when the menu starts.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.016f;
        cameraPositioner = FindObjectOfType<MenuCameraPositioner>();
        onGameStart.Invoke();
    }
        
    public void play()
    {
        WaitForSecondsDo(2);
        UnityEngine.SceneManagement.SceneManager.LoadScene("game");
        Debug.Log("Loading complete");
    }
    public void playScene(string name)
    {
        // The progress image is handed to the loader before loading begins, so the loader can fill
        // it.
        LevelLoader.Instance.fillProgress = this.fillProgress;
        LevelLoader.Instance.loadLevel(name);
    }

    public void SetViewName(string name)
    {
        this.viewName = name;
    }
    public void SetBackOperation(string operation)
    {
        this.backOperation = (MenuOperation)System.Enum.Parse(typeof(MenuOperation), operation);
    }


    public void playAnim(Animation anim, bool force = false)
    {
        if (anim == null)
        {
            return;
        }
        string name = anim.clip.name;
        // A clip already playing forward is not restarted unless force is set; a restart rewinds
        // it to time 0.
        if(anim[name].speed != 1 || force)
        {
            anim[name].speed = 1;
            anim[name].time = 0;
            anim.Play(name);
        }
    }

    public void playAnimForce(Animation anim)
    {
        playAnim(anim, true);
    }

    public void playAnimReversed(Animation anim)
    {
        string name = anim.clip.name;
        // Reversed play starts at the clip's end and runs at speed -1. Repeated calls while it is
        // already reversed do not restart it.
        if (anim[name].speed != -1)
        {
            anim[name].speed = -1;
            anim[name].time = anim[name].length;
            anim.Play(name);
        }
    }

    public void playAnim(Animation anim, string animName, float speed)
    {
        anim[animName].speed = speed;
        // A negative speed starts from the clip's end, so it plays backward over its whole length.
        anim[animName].time = speed < 0 ? anim[animName].length : 0;
        anim.Play(animName);
    }

    public void disableAll()
    {
        about.SetActive(false);
        levelSelect.SetActive(false);
    }
    



    IEnumerator WaitForSecondsDo(float secToWait)
    {
        yield return new WaitForSeconds(secToWait);
    }
    [Serializable]
    public class Operation
    {
        public MenuOperation name;
        public UnityEvent actions;
        public override string ToString()
        {
            return name.ToString();
        }
    }
}

/*
 * Opens the trick preview from any menu view. Show stores the trick name and raises proccessing.
 * Update then keeps invoking the menu's back operation until the view name equals viewToStart.
 * After a delay, it looks up the trick by name in the trick database and highlights that trick's
 * gesture in the visualiser.
 */
using UnityEngine;
using Beldera.Challenges;
using Beldera.JSONBase;
using System.Collections.Generic;
using SkillVisualiser;
using UnityEngine.Events;

public class PreviewTrickFromAnywhere : MonoBehaviour {
	public UISkillVisualiser visualiser;
	public MenuOperations menuOperations;
	public bool proccessing = false;
	public string trickToView;
    public string viewToStart = "home";
    public MenuOperation operationToStart = MenuOperation.TricksShow;
	public float delayToStartVisualiser = 0.3f;
	public string ignoredView = "tricks";
	/// <summary>
	/// Last back operation invoked. Show sets it to -1, so the next back operation read in Update
	/// is invoked unless it has that same value.
	/// </summary>
	MenuOperation lastExitingAction;
    public UnityEvent onClick = new UnityEvent();

	public void Update()
	{
		if (proccessing)
		{
			if (menuOperations.viewName.Equals(viewToStart))
			{
				// The lookup runs once, after delayToStartVisualiser of game time. If no trick has
				// the stored name, nothing is highlighted.
				Invoker.InvokeDelayed(() =>
				{
                    Dictionary<int, TrickInfo> info = JSONBaseManager.getDatabase<TrickInfo>().data;
                    TrickInfo trick = null;
                    foreach(KeyValuePair<int, TrickInfo> pair in info)
                    {
                        if (pair.Value.name.Equals(trickToView))
                        {
                            trick = pair.Value;
                            break;
                        }
                    }
                    if (trick == null)
                    {
                        return;
                    }
                    visualiser.HighlightGestureForChallenge(trick.gesture);
                    visualiser.trickNameInChallenge = trickToView;
				}, delayToStartVisualiser, TimeType.GameTime);
                proccessing = false;
            }
			else
			{
				// Each back operation is invoked only once. When the resulting view sets a new
				// backOperation, the next frame steps back again.
				if (menuOperations.backOperation != lastExitingAction)
				{
					lastExitingAction = menuOperations.backOperation;
					menuOperations.InvokeOperation(lastExitingAction);
				}
			}
		}
	}

	public void Show()
	{
        Challenge actual = ChallengeManager.GetActualChallenge();
        if (actual != null)
        {
            Show(ChallengeManager.GetActualChallenge().Type.GetTrickPreviewName());
        }
	}

    public void Show(string trickName)
    {
        if (string.IsNullOrEmpty(trickName))
        {
            return;
        }
        // Requests made while the menu already shows the ignored view are dropped.
        if (menuOperations.viewName.Equals(ignoredView))
        {
            return;
        }
        this.trickToView = trickName;
        // Cleared so the back walk in Update starts fresh for this request.
        lastExitingAction = (MenuOperation)(-1);
        proccessing = true;
        onClick.Invoke();
    }

}

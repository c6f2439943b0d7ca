/*
 * Shows a confirmation dialog when the gameserver manager reports new friends. Awake subscribes
 * Invoke to that static event and OnDestroy removes it, so a destroyed popup is no longer called.
 * The show button runs actionOnShow, and the close button does nothing.
 */
using UnityEngine;
using Beldera.Gameserver.Model;
using Beldera.Gameserver;
using System.Collections.Generic;
using UnityEngine.Events;
using Confirmator;

public class FriendsAddedPopup : MonoBehaviour {

    public string singleFriendtext = string.Empty;
    public string multipleFriendtext = string.Empty;
    public string header = "New friends";
    public string closeText = "Close";
    public string showFriendsText = "Show friends";
    public UnityEvent actionOnShow = new UnityEvent();

    public void Awake()
    {
        GameserverManager.OnFriendsAdded += this.Invoke;
    }
    public void OnDestroy()
    {
        GameserverManager.OnFriendsAdded -= this.Invoke;
    }

    public void Invoke(int count, List<User> friends)
    {
        Debug.Log("invoking ");
        // A count of 1 gives the single-friend text, a pipe and the first friend's name. Any other
        // count gives the multiple-friend text, a pipe, the first name, a comma and the count, for
        // example "text|Ann,3".
        string text = count == 1 ? singleFriendtext + "|" + friends[0].name : multipleFriendtext + "|" + friends[0].name + "," + count;
        ConfirmationManager.instance.Confirm(header, text, closeText, showFriendsText, () => {
            actionOnShow.Invoke();
        }, () => { } );
    }
        
}

using UnityEngine;

/// <summary>
/// Scene component that exposes Application.OpenURL, for example as a target for a UI button event.
/// </summary>
public class URLinker : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }
    public void openUrl(string url)
    {
        Application.OpenURL(url);
    }
}

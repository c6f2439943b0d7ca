using UnityEngine;

/// <summary>
/// The end of a run: which variant of the end screen is shown.
/// </summary>
public class EndGameController : MonoBehaviour
{
    public static EndGameController instance;

    public string variant;

    void Awake()
    {
        instance = this;
    }

    public void SetVariant(string variant)
    {
        this.variant = variant;
    }
}

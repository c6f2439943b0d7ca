using UnityEngine;

/// <summary>
/// A scene's ambient particles: SceneSet fades them in and out with the scene blend. amount runs
/// from 0 (none, the object is off) to 1 (full).
/// </summary>
public class AmbientParticle : MonoBehaviour
{
    public float amount;

    public void setAmount(float amount)
    {
        this.amount = amount;
        gameObject.SetActive(amount > 0);
    }
}

/*
 * Serializable event type carrying a Product, so it can be assigned in the inspector.
 */
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace Beldera.InApp
{
    [System.Serializable]
    public class NonConsumableStatusChanged : UnityEvent<Product>
    {
    }
}

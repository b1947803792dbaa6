using UnityEngine;

/// <summary>
/// The fire visual shown while the next shots are explosive or a machine-gun burst is on.
/// </summary>
public class FireMode : MonoBehaviour
{
    [SerializeField] private GameObject fireVisual;

    public void SetOn(bool on)
    {
        fireVisual.SetActive(on);
    }
}

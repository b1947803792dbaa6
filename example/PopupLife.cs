using UnityEngine;

/// <summary>
/// Stands in for a short popup's animation clip, which ends by removing the popup: it goes after
/// its length, counted from when it was last shown.
/// </summary>
public class PopupLife : MonoBehaviour
{
    [SerializeField] private float length = 1.5f;

    private float end;
    private int lastFrame = -10;

    private void Update()
    {
        if (Time.frameCount != lastFrame + 1)
        {
            end = Time.time + length;
        }
        lastFrame = Time.frameCount;
        if (Time.time >= end)
        {
            Destroy(gameObject);
        }
    }
}

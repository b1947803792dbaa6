using UnityEngine;

/// <summary>
/// Swings its pickup back and forth around where it spawned, until the component is removed.
/// </summary>
public class MovingPickup : MonoBehaviour
{
    [SerializeField] private Vector3 amplitude;
    [SerializeField] private float period = 2f;

    private Vector3 startPos;
    private float startTime;

    private void Start()
    {
        startPos = transform.localPosition;
        startTime = Time.time;
    }

    private void Update()
    {
        float phase = (Time.time - startTime) / period * 2f * Mathf.PI;
        transform.localPosition = startPos + amplitude * Mathf.Sin(phase);
    }
}

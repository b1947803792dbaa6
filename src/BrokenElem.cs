/*
 * Debris that stays kinematic until it is activated. On activation it starts using physics,
 * optionally disables its colliders, shrinks to nothing over two seconds and then destroys itself.
 */
using System.Collections;
using UnityEngine;

public class BrokenElem : MonoBehaviour
{
    [SerializeField] private bool startVisible;
    [SerializeField] private bool removeCollider;
    
    private Rigidbody body;
    
    public bool Activated { get; private set; }
    
    private void Awake()
    {
        Activated = false;

        body = GetComponent<Rigidbody>();
        // Awake needs a Rigidbody on the same object.
        body.isKinematic = true;
    }
    
    public void OnStart()
    {
        if (!startVisible)
        {
            gameObject.SetActive(false);
        }
    }
    
    public void Activate()
    {
        Activated = true;

        // The object is activated first because a coroutine can only start on an active object.
        gameObject.SetActive(true);
        body.isKinematic = false;
        foreach (var col in GetComponentsInChildren<Collider>())
        {
            col.enabled = !removeCollider;
        }

        StartCoroutine(Destroy());
    }

    private IEnumerator Destroy()
    {
        float totalDuration = 2.0f;
        float duration = totalDuration;
        var initScale = transform.localScale;
        while (duration > 0)
        {
            // Example: 0.5 s into the 2 s run, duration is 1.5 and the scale is 0.75 of the
            // initial scale.
            float scale = duration / totalDuration;
            transform.localScale = scale * initScale;
            yield return new WaitForEndOfFrame();
            duration -= Time.deltaTime;
        }

        Destroy(gameObject);
        yield return null;
    }
}

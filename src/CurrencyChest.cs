using UnityEngine;

public class CurrencyChest : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start from parents, so the chest must sit under a TargetsGroup.
    /// </summary>
    TargetsGroup group;
    [SerializeField]
    private Animator animator;

    bool opened;
    // Start is called before the first frame update
    void Start()
    {
        group = GetComponentInParent<TargetsGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        var ended = group.IsEnded();
        // Opens once when the group ends; the flag stops the trigger from firing again every
        // frame.
        if (ended && !opened)
        {
            animator.SetTrigger("Open");
            opened = true;
        }
    }
}

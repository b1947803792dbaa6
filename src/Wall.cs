using UnityEngine;

/// <summary>
/// A boss part whose intact main body is hidden when the boss breaks into its BrokenElem pieces.
/// </summary>
public class Wall : MonoBehaviour
{
    [SerializeField] private GameObject main;

    public void HideMain()
    {
        main.SetActive(false);
    }
}

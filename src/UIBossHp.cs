using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boss's life bar: the fill shows the share of life left.
/// </summary>
public class UIBossHp : MonoBehaviour
{
    [SerializeField]
    private Image fill;

    public void SetHp(int current, int max)
    {
        fill.fillAmount = (float)current / max;
    }
}

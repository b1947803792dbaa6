using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One section of the HUD's section bar, coloured as done, current or to come.
/// </summary>
public class UISectionSlot : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Color doneColor;
    [SerializeField]
    private Color currentColor;
    [SerializeField]
    private Color toComeColor;

    public void Refresh(int index, int currentIndex)
    {
        image.color = index < currentIndex ? doneColor : index == currentIndex ? currentColor : toComeColor;
    }
}

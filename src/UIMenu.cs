using UnityEngine;

/// <summary>
/// A menu or popup, shown by activating its object. UIMenusController calls OnSetup once at start,
/// shown or not, and gives it the back key while it is shown.
/// </summary>
public class UIMenu : MonoBehaviour
{
    [SerializeField]
    protected AppController appController;

    static int showCount;

    /// <summary>
    /// Grows with every Show, so the back key reaches the last shown menu first.
    /// </summary>
    public int ShowOrder { get; private set; }

    public virtual void OnSetup()
    {
        // Nothing to set up for a plain menu; subclasses add their listeners here.
    }

    public virtual void Show()
    {
        ShowOrder = ++showCount;
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true when the menu handled the back key; a plain menu leaves it to the others.
    /// </summary>
    public virtual bool OnBack()
    {
        return false;
    }
}

using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level-cleared popup, closed by its button. The currency variant (currency counter set)
/// shows the currency pending from the run, offers to double it once and applies it on collect:
/// pending currency reaches the player's balance only here.
/// </summary>
public class UILevelCleared : MonoBehaviour
{
    [SerializeField]
    private UIIncrementableCounter currency;
    [SerializeField]
    private GameObject doubleButton;

    private AppController app;

    public void Setup()
    {
        // Spawned from a prefab, so the app is looked up rather than referenced.
        app = FindObjectOfType<AppController>();

        if (currency != null)
        {
            currency.Init(app.PendingCurrency);
            doubleButton.SetActive(app.CanDoublePendingCurrency());
        }
    }

    public void DoubleCurrency()
    {
        doubleButton.SetActive(false);
        app.DoublePendingCurrency(doubled =>
        {
            currency.SetTargetValue(app.PendingCurrency);
            doubleButton.SetActive(app.CanDoublePendingCurrency());
        });
    }

    public void Collect()
    {
        app.ApplyPendingCurrency();
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sets up every menu once at start, shown or not, and sends the device back key to the shown
/// menus, the last shown first, until one handles it.
/// </summary>
public class UIMenusController : MonoBehaviour
{
    [SerializeField]
    private List<UIMenu> menus;

    private void Start()
    {
        foreach (var menu in menus)
        {
            menu.OnSetup();
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            foreach (var menu in menus.Where(m => m.gameObject.activeInHierarchy).OrderByDescending(m => m.ShowOrder))
            {
                if (menu.OnBack())
                {
                    break;
                }
            }
        }
    }
}

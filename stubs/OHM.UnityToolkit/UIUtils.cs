// Stand-in for the maker's toolkit (OHM.UnityToolkit.UI.UIUtils): placing UI over the world.
using UnityEngine;

namespace OHM.UnityToolkit.UI
{
    public static class UIUtils
    {
        /// <summary>
        /// Puts rect at the screen point where the main camera sees worldObject (screen-space canvas).
        /// </summary>
        public static void AlignToWorldObject(Transform worldObject, RectTransform rect)
        {
            rect.position = Camera.main.WorldToScreenPoint(worldObject.position);
        }
    }
}

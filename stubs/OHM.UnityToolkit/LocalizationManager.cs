// Stand-in for the maker's toolkit (OHM.UnityToolkit.Localization): texts looked up by key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OHM.UnityToolkit.Localization
{
    [Serializable]
    public class LocalizedText
    {
        public string key;
        public string text;
    }

    public class LocalizationManager : UniqueInstance<LocalizationManager>
    {
        /// <summary>
        /// The table, filled by the scene.
        /// </summary>
        public List<LocalizedText> texts;

        /// <summary>
        /// The text for key, or the key itself when the table has none.
        /// </summary>
        public string Localize(string key)
        {
            var entry = texts.Find(t => t.key == key);
            return entry != null ? entry.text : key;
        }
    }
}

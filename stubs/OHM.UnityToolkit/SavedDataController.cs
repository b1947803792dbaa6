// Stand-in for the maker's toolkit (OHM.UnityToolkit.SavedDataController): player data kept as JSON under persistentDataPath.
using System.IO;
using UnityEngine;

namespace OHM.UnityToolkit
{
    /// <summary>
    /// The data lives in "<persistentDataPath>/<T's name>.json" (SavedData.json), written with JsonUtility.
    /// </summary>
    public abstract class SavedDataController<T> : MonoBehaviour where T : class, new()
    {
        private T savedData;

        private string FilePath => Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json");

        /// <summary>
        /// Loaded from the file on first access, or made new (through FillInitialData) when there is none.
        /// </summary>
        public T SavedData
        {
            get
            {
                if (savedData == null)
                {
                    savedData = File.Exists(FilePath) ? JsonUtility.FromJson<T>(File.ReadAllText(FilePath)) : CreateData();
                }

                return savedData;
            }
        }

        public void SaveData()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonUtility.ToJson(SavedData));
        }

        /// <summary>
        /// Starts over from new data and saves it.
        /// </summary>
        public void ResetData()
        {
            savedData = CreateData();
            SaveData();
        }

        protected abstract void FillInitialData(T initialData);

        private T CreateData()
        {
            var data = new T();
            FillInitialData(data);
            // Through JSON once, so null strings, lists and objects become empty ones as Unity's serializer makes them.
            return JsonUtility.FromJson<T>(JsonUtility.ToJson(data));
        }
    }
}

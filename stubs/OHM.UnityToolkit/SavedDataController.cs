// Stand-in for the maker's toolkit (OHM.UnityToolkit.SavedDataController): player data kept as JSON under persistentDataPath.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace OHM.UnityToolkit
{
    /// <summary>
    /// The data lives in "<persistentDataPath>/<T's name>.json" (SavedData.json), written as Unity's
    /// JsonUtility would: public and [SerializeField] fields only.
    /// </summary>
    public abstract class SavedDataController<T> : MonoBehaviour where T : class, new()
    {
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseUnityFields } }
        };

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
                    savedData = File.Exists(FilePath) ? FromJson(File.ReadAllText(FilePath)) : CreateData();
                }

                return savedData;
            }
        }

        public void SaveData()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(SavedData, jsonOptions));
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
            return FromJson(JsonSerializer.Serialize(data, jsonOptions));
        }

        private static T FromJson(string json)
        {
            return JsonSerializer.Deserialize<T>(json, jsonOptions);
        }

        private static void UseUnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            info.Properties.Clear();
            if (info.Type.GetConstructor(Type.EmptyTypes) == null)
            {
                info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
            }

            for (Type t = info.Type; t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                    {
                        JsonPropertyInfo property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        property.Get = o => f.GetValue(o) ?? Empty(f.FieldType);
                        property.Set = f.SetValue;
                        info.Properties.Add(property);
                    }
                }
            }
        }

        private static object Empty(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }

            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }

            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}

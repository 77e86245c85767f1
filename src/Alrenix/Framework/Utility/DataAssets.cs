/*
 * Loads the data a ScriptableObject asset holds from Data/<name>.json next to the assembly (what the
 * Unity project keeps as asset files), named after the file.
 */
using System;
using System.IO;
using UnityEngine;

namespace Alrenix.Framework.Utility
{
    public static class DataAssets
    {
        public static T Load<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json")), asset);
            return asset;
        }
    }
}

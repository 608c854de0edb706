// Replacement for UnityGameFramework's config and localization components, written from their callers.
using System;
using System.Collections.Generic;
using GameFramework.Localization;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class ConfigComponent : MonoBehaviour
    {
        private readonly Dictionary<string, string> m_Configs = new Dictionary<string, string>();

        public void ReadData(string configAssetName, object userData)
        {
            ResourceComponent.ReadData<LoadConfigSuccessEventArgs, LoadConfigFailureEventArgs>(configAssetName, userData,
                asset => ReadKeyValues(asset.text, m_Configs));
        }

        // Plain "key<TAB>value" lines; blank lines and lines starting with '#' are skipped.
        internal static void ReadKeyValues(string text, Dictionary<string, string> values)
        {
            foreach (string line in text.Split('\n'))
            {
                string row = line.TrimEnd('\r');
                if (row.Trim().Length == 0 || row.StartsWith("#"))
                {
                    continue;
                }

                int tab = row.IndexOf('\t');
                if (tab < 0)
                {
                    throw new FormatException("No tab in line '" + row + "'.");
                }

                // A repeated key overwrites the earlier value here; UnityGameFramework's config
                // and localization managers refuse a key that is already added.
                values[row.Substring(0, tab)] = row.Substring(tab + 1);
            }
        }
    }

    public sealed class LocalizationComponent : MonoBehaviour
    {
        private readonly Dictionary<string, string> m_Dictionary = new Dictionary<string, string>();

        public Language Language { get; set; }

        public void ReadData(string dictionaryAssetName, object userData)
        {
            ResourceComponent.ReadData<LoadDictionarySuccessEventArgs, LoadDictionaryFailureEventArgs>(dictionaryAssetName, userData,
                asset => ConfigComponent.ReadKeyValues(asset.text, m_Dictionary));
        }

        public string GetString(string key)
        {
            return m_Dictionary.TryGetValue(key, out string value) ? value : "<NoKey>" + key;
        }
    }
}

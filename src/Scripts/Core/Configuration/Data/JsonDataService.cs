/*
 * Loads a config by name and turns it into a typed object. GetAsset reads the raw text, either
 * from Resources under "Configs/" or from a file in Application.persistentDataPath. GetData
 * returns default(T) and logs an error when the text is missing or empty; otherwise it hands the
 * text to OnTextAssetLoaded, which deserializes it with Json.NET. TextDataService overrides that
 * step to return the raw string.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Core;

namespace Core
{
    public class JsonDataService<T> : IDataService<T>
    {
        private const string DEFAULT_PATH = "Configs/";

        protected string _configName;

        public JsonDataService(string fileName) : this(fileName, true)
        {
        }

        private bool _loadFromResources = true;

        public JsonDataService(string fileName, bool loadFromResources)
        {
            _configName = fileName;
            _loadFromResources = loadFromResources;
        }

        private string GetAsset()
        {
            string txt = null;

            // Resources.Load takes no extension, so the name "items" loads "Configs/items". A
            // missing asset gives null instead of throwing.
            if (_loadFromResources)
            {
                var textAsset = Resources.Load<TextAsset>(DEFAULT_PATH + _configName);
                txt = textAsset != null ? textAsset.text : null;
            }
            else
            {
                var path = Application.persistentDataPath + "/" + _configName;
                // When the file is missing, txt stays null and GetData treats the load as failed.
                if (File.Exists(path))
                {
                    using (StreamReader reader = new StreamReader(path))
                    {
                        txt = reader.ReadToEnd();
                    }
                }
            }
            return txt;
        }

        public T GetData()
        {
            var asset = GetAsset();

            if (string.IsNullOrEmpty(asset))
            {
                Debug.LogError("can't find res: " + _configName);
                return default(T);
            }

            return OnTextAssetLoaded(asset);
        }

        protected virtual T OnTextAssetLoaded(string txt)
        {
            var newResult = JsonConvert.DeserializeObject<T>(txt);
            return newResult;
        }
    }

    public class TextDataService : JsonDataService<string>
    {
        public TextDataService(string fileName) : base(fileName)
        {

        }

        public TextDataService(string fileName, bool loadFromResources) : base(fileName, loadFromResources)
        {
        }

        /// <summary>
        /// Returns the text as is, with no JSON parsing, so any text file can be loaded.
        /// </summary>
        protected override string OnTextAssetLoaded(string txt)
        {
            return txt;
        }
    }
}

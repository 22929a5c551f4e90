/*
 * Gives each subclass T one JSON-backed instance, stored in a file named after T's full type name
 * under FileUtil.InternalPersistentPath, with optional numbered slots. Reading data loads the
 * current slot on first use and creates a new T when the file is missing or cannot be read. Load
 * switches slots, and Save writes data to the current slot or to a chosen one. Static fields
 * belong to each closed generic type, so each T has its own path, slot and instance.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace CoreKit.Util
{
    /// <summary>
    /// 使用方法
    /// 1. 建立类，继承它
    /// 2. 使用类型参数指定它的实际类型
    /// SerializedData<SettingData>.data
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SerializedData<T> where T : SerializedData<T>, new()
    {
        private static string _Path;
        private static string Path
        {
            get
            {
                if (string.IsNullOrEmpty(_Path))
                {
                    // The full type name, namespace included, is lowercased to form the file name.
                    _Path = FileUtil.InternalPersistentPath + "/" + typeof(T).ToString().ToLower() +  ".data";
                    if(_Path.EndsWith("data")) _Path.Remove(_Path.Length - 4);
                }
                return _Path;
            }
        }

        public static string GetPath(int index)
        {
            var fullPath = Path;
            if(index >= 0)
            {
                // The slot number goes before the last dot: ".../game.settingdata.data" with index
                // 2 becomes ".../game.settingdata2.data"; the dots in the namespace are left
                // alone.
                fullPath = fullPath.Insert(fullPath.LastIndexOf('.'), index.ToString());
            }
            Debug.Log(fullPath);
            return fullPath;
        }

        /// <summary>
        /// -1 means no slot number in the file name.
        /// </summary>
        private static int currentIndex = -1;

        /// <summary>
        /// 任何时候都有访问到有效的数据，不需要Load
        /// </summary>
        private static T _data;
        public static T data
        {
            get
            {
                if (_data == null)
                {
                    Load(currentIndex);
                }
                return _data;
            }
        }

        public static void Load(int index = -1)
        {
            // The slot is recorded before reading, so data and Save use it even when the load
            // fails.
            currentIndex = index;
            _data = null;
            try{
                _data = JsonUtil.LoadJson<T>(GetPath(index));
            }catch(System.Exception e){
                Debug.LogError(e);
            }
            if (_data == null)
            {
                Debug.LogError("Load Data " + typeof(T).Name + " Fail, Create New. ");
                // The new instance lives only in memory until Save writes it.
                _data = new T();
            }
        }

        public static void Save(int index = -1)
        {
            // An explicit index writes to that slot without changing currentIndex; data loads the
            // current slot first if nothing is loaded yet.
            int targetIndex = index >= 0 ? index : currentIndex;
            JsonUtil.SaveJson(data, GetPath(targetIndex), false);
        }
    }
}

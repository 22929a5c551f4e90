/*
 * Maps each UnitySdkType to its Unity SDK settings, mainly Gradle dependencies, through a static
 * cache backed by a JSON file under persistentDataPath. UnitySdkInfo names one wrapper package and
 * its version, builds the package id, and pulls that SDK's Android dependencies from the cache.
 * CacheConfigBeforeBuild rewrites the cache file from the entries it can resolve.
 */
using CoreKit.Util;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Serialization;
using Newtonsoft.Json;

namespace CoreKit.Config
{
    public class UnitySdkConfig : ScriptableObject
    {
        public UnitySdkType sdkType;
		[FormerlySerializedAs("customGradleDependencies")]
		public List<string> gradleDependencies = new List<string>();
        /// <summary>
        /// Starts empty, so the first lookup reads the JSON file.
        /// </summary>
        private static Dictionary<UnitySdkType, UnitySdkConfig> SdkConfigsBuildCache=new Dictionary<UnitySdkType, UnitySdkConfig>();

        /// <summary>
        /// None always gives null. Otherwise the file is read only while the cache is empty, and a
        /// type with no entry gives null.
        /// </summary>
        public static UnitySdkConfig GetConfig(UnitySdkType sdkType)
        {
            if (sdkType == UnitySdkType.None)
                return null;

            if(SdkConfigsBuildCache== null||SdkConfigsBuildCache.Count==0)
            {
                if (FileUtil.Exists(CacheFile))
                {
                    SdkConfigsBuildCache = JsonUtil.LoadJson<Dictionary<UnitySdkType, UnitySdkConfig>>(CacheFile);
                }
            }
            // LoadJson may return null, so the cache is checked again before lookup.
            if (SdkConfigsBuildCache != null && SdkConfigsBuildCache.TryGetValue(sdkType, out var config))
            {
                return config;
            }

            return null;
        }

        private static string CachePath { get => Path.Combine(Application.persistentDataPath, "Build"); }
        private static string CacheFile { get => Path.Combine(CachePath, "unity_sdk_configs.json"); }
        /// <summary>
        /// Clears the cache and then looks up each enum value. The first lookup for a type other
        /// than None reloads the cache from CacheFile if it exists, so the saved dictionary holds
        /// the file's entries for types that are still enum members. With no file, an empty
        /// dictionary is saved.
        /// </summary>
        public static void CacheConfigBeforeBuild()
        {
            if (!Directory.Exists(CachePath))
            {
                Directory.CreateDirectory(CachePath);
            }
            SdkConfigsBuildCache = new Dictionary<UnitySdkType, UnitySdkConfig>();
            foreach (UnitySdkType sdkType in System.Enum.GetValues(typeof(UnitySdkType)))
            {
                UnitySdkConfig config = GetConfig(sdkType);
                // Uses Unity's object test, which treats both null and destroyed objects as false.
                if (config)
                {
                    SdkConfigsBuildCache[sdkType] = config;
                }
            }
            JsonUtil.SaveJson(SdkConfigsBuildCache, CacheFile,false);
        }
    }
    /// <summary>
    /// One Unity SDK wrapper reference: its type and an optional version.
    /// </summary>
    [System.Serializable]
    public class UnitySdkInfo : System.ICloneable
    {
        public UnitySdkType sdkType;
        public string version;
        public string UnityPackageName
        {
            get { return GetUnityPackageName(sdkType); }
        }

        public static string GetUnityPackageName(UnitySdkType sdkType)
        {
            // The enum name is lower-cased, e.g. a member named Foo gives
            // "com.braronia.sdk.wrapper.foo".
            return "com.braronia.sdk.wrapper." + sdkType.ToString().ToLower();
        }

        public string UnityPackageNameWithVersion
		{
            get
            {
                if (!string.IsNullOrWhiteSpace(version))
                {
                    return UnityPackageName + "@" + version;
                }
                return UnityPackageName;
            }
        }

        /// <summary>
        /// Returns a new list each time, empty when no cached config exists for this type.
        /// </summary>
        public List<string> GetAndroidDependencies()
        {
            List<string> result=new List<string>();
            var config = UnitySdkConfig.GetConfig(sdkType);
            if (config)
            {
                result.AddRange(config.gradleDependencies);
            }
            return result;
        }

        /// <summary>
        /// The interface Clone returns the same copy as the typed Clone.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        public UnitySdkInfo Clone()
        {
            return new UnitySdkInfo()
            {
                sdkType = this.sdkType,
                version=this.version
            };
        }

        /// <summary>
        /// Value equality on sdkType and version. Versions are compared as exact strings, so null
        /// and "" are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
                return true;

            if (obj is UnitySdkInfo info)
                return this.sdkType == info.sdkType && this.version == info.version;

            return false;
        }
    }
}

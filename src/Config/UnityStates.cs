/*
 * Persistent Unity-side state: a string dictionary plus two privacy-policy flags, stored as
 * encrypted JSON in one file under the internal persistent path. GetStates loads it. When loading
 * gives null, it instead creates a fresh instance, saves it and returns it.
 */
using System.Collections.Generic;
using System.IO;
using CoreKit.Util;

namespace CoreKit.Config {
    [System.Serializable]
    public class UnityStates {
        private static readonly string SavePath = Path.Combine(FileUtil.InternalPersistentPath, "unity_state");

        public Dictionary<string, string> States = new Dictionary<string, string>();
        public bool NeedAgreePrivatePolicy;
        public bool HasAgreePrivatePolicy;

        public void SaveStates() {
            // Saves the whole object, flags included, with the same key used for loading.
            JsonUtil.SaveJsonWithCrypt(this, SavePath, SecretKey);
        }

        public void ClearStates() {
            // Only the dictionary is cleared; the two flags keep their values.
            States.Clear();
            SaveStates();
        }

        /// <summary>
        /// Derived on each access by CryptUtil.DecryptXor from two literals; both saving and
        /// loading use it.
        /// </summary>
        static string SecretKey => CryptUtil.DecryptXor("1\"8ku|", "PASSWORD");
        
        public static UnityStates GetStates() {
            var states = JsonUtil.LoadJsonWithCrypt<UnityStates>(SavePath, SecretKey);
            if (states == null) {
                states = new UnityStates();
                states.ClearStates();
            }

            return states;
        }
    }
}

/*
 * Gives static access to the encrypted game configuration stored in streaming assets. The
 * gameConfig property loads distroConfig.bytes on first read and caches the result; SaveConfig
 * writes any object in the same encrypted JSON form. Both directions use one key derived from two
 * constants through CryptUtil.
 */
using CoreKit.Util;
using System;
using UnityEngine;

namespace CoreKit.Config {
    public class SdkConfigManager
    {
        private const string XORKey = "YOUR_XOR_KEY";
        private const string Scrambler = "YOUR_SCRAMBLER";
        private static GameConfig _gameConfig;
        /// <summary>
        /// Derived again on every access; loading and saving must use this same value for the files
        /// to read back.
        /// </summary>
        private static string secretKey { get => CryptUtil.DecryptXor(XORKey, Scrambler); }
        private static string BuildConfigPath
        {
            get { return Application.streamingAssetsPath + "/channel.bytes"; }
        }
        private static string GameConfigPath
        {
            get { return Application.streamingAssetsPath + "/distroConfig.bytes"; }
        }

        /// <summary>
        /// If loading yields null, the next read tries to load again.
        /// </summary>
        public static GameConfig gameConfig {
            get { 
                if(_gameConfig == null)
                {
                    LoadGameConfig();
                }
                return _gameConfig;
            }
            private set { _gameConfig = value;  }
        }
        /// <summary>
        /// Replaces any cached config. A missing file raises ArgumentNullException with a message
        /// telling the user to sync the editor configuration.
        /// </summary>
        public static void LoadGameConfig()
        {
            if (FileUtil.Exists(GameConfigPath))
            {
                gameConfig = JsonUtil.LoadJsonWithCrypt<GameConfig>(GameConfigPath, secretKey);
            }
            else
            {
                throw new ArgumentNullException("没有配置游戏配置，请勾选配置完的渠道并点击同步Editor配置按钮");
            }
            
        }
        /// <summary>
        /// No check on T, so any serializable type can be written. Files meant for gameConfig must
        /// hold a GameConfig.
        /// </summary>
        public static void SaveConfig<T>(T config, string filePath) {
            JsonUtil.SaveJsonWithCrypt<T>(config, filePath, secretKey);
        }
    }
}

/*
 * Project-wide settings (game ID, name and tags) read from project.bytes in StreamingAssets
 * through JsonUtil.LoadJsonWithCrypt and cached in a static field.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using CoreKit.Util;
using System.IO;

namespace CoreKit.Config
{
    [Serializable]
    public class ProjectConfig
    {
        private static ProjectConfig _config;

        /// <summary>
        /// ProjectConfig读取，采用缓存控制
        /// </summary>
        public static ProjectConfig config
        {
            get
            {
                if (_config == null)
                {
                    string configPath = Path.Combine(Application.streamingAssetsPath, "project.bytes");
                    // When the file is missing, nothing is cached and null is returned, so each
                    // later access checks for the file again. A loaded config is kept for the life
                    // of the process.
                    if (FileUtil.Exists(configPath))
                    {
                        _config = JsonUtil.LoadJsonWithCrypt<ProjectConfig>(configPath, "PROJECT_CONFIG_KEY");
                    }
                }

                return _config;
            }
        }

        [ConfigLabelText("游戏ID")]
        public string gameId;

        [ConfigLabelText("游戏名称")]
        public string gameName;

        [ConfigLabelText("行为标签")]
        [ChannelTagsGUI]
        public System.Collections.Generic.List<string> tags = new System.Collections.Generic.List<string>();
    }
}

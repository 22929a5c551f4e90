/*
 * Objects are turned into JSON and back through Newtonsoft.Json with one shared settings object.
 * That text is written or read either as plain UTF-8 files or as XOR-masked .bytes files. Every
 * save goes through WriteBytes, which creates the target's folder first. Both loads return
 * default(T) for a missing file instead of throwing.
 */
using System.IO;
using System.Text;
using CoreKit.Config;
using Newtonsoft.Json;

namespace CoreKit.Util
{
    public static class JsonUtil
    {
        /// <summary>
        /// The converters let List&lt;IGrantType&gt; and List&lt;IPayType&gt; be read back.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new GrantTypeConverter(), new PayTypeConverter() }
        };

        public static string ToJson(object obj, bool indented)
        {
            return JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T ParseJson<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        public static void SaveJson(object obj, string path, bool indented = true)
        {
            WriteBytes(path, Encoding.UTF8.GetBytes(ToJson(obj, indented)));
        }

        /// <summary>
        /// default(T) when the file is missing.
        /// </summary>
        public static T LoadJson<T>(string path)
        {
            return File.Exists(path) ? ParseJson<T>(File.ReadAllText(path)) : default;
        }

        /// <summary>
        /// The .bytes format: the JSON's UTF-8 bytes XORed with the key's UTF-8 bytes, repeated.
        /// </summary>
        public static void SaveJsonWithCrypt<T>(T obj, string path, string key)
        {
            // The masked form is always written unindented. Applying the same key again restores
            // the bytes, so LoadJsonWithCrypt decodes with the same Xor.
            WriteBytes(path, Xor(Encoding.UTF8.GetBytes(ToJson(obj, false)), key));
        }

        public static T LoadJsonWithCrypt<T>(string path, string key)
        {
            return File.Exists(path) ? ParseJson<T>(Encoding.UTF8.GetString(Xor(File.ReadAllBytes(path), key))) : default;
        }

        /// <summary>
        /// The array is masked in place and that same array is returned. Byte i uses key byte i
        /// modulo the key length: with a 3-byte key, data byte 4 uses key byte 1.
        /// </summary>
        private static byte[] Xor(byte[] data, string key)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= keyBytes[i % keyBytes.Length];
            }
            return data;
        }

        private static void WriteBytes(string path, byte[] bytes)
        {
            // GetFullPath runs first so that a bare file name still yields a folder to create,
            // namely the current directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, bytes);
        }
    }
}

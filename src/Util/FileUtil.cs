/*
 * Thin static wrappers over System.IO give the persistent-data path, existence checks, raw reads
 * and an MD5 fingerprint of a file. The hash is computed over a read stream and written as two
 * lowercase hex digits per byte, so a found file always yields 32 characters.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace CoreKit.Util
{
    public static class FileUtil
    {
        public static string InternalPersistentPath
        {
            get { return Application.persistentDataPath; }
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Lowercase hex MD5 of the file; an empty string when the file does not exist.
        /// </summary>
        public static string GetMD5HashFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                var builder = new System.Text.StringBuilder();
                foreach (var b in md5.ComputeHash(stream))
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// There is no existence check here, unlike GetMD5HashFromFile, so a missing file throws as
        /// File.ReadAllBytes does.
        /// </summary>
        public static byte[] ReadByte(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}

/*
 * Mirrors a folder on a web server into the folder of the same name under
 * Application.persistentDataPath, guided by a manifest.json that lists each file's relative path
 * and MD5. SyncFileWithServer fetches the manifest with an ETag check and deletes local files the
 * manifest no longer lists. It then downloads, in parallel, each listed file whose local MD5
 * differs, writing it through a temporary name first. It returns one result per file keyed by
 * local path, which IsSyncSuccessful and Refresh read; an empty result means the manifest could
 * not be fetched or parsed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Scripting;
using Newtonsoft.Json;

namespace CoreKit.Util
{
    public static class FileSync
    {
        private static readonly string kManifestFile = "manifest.json";
        // path mac: /Users/<user>/Library/Application Support/<company name>/<application name>

        private static readonly string kClientRootDir = Application.persistentDataPath;

        [Preserve]
        private class FileEntry
        {
            public string path;
            public string md5;
        }

        [Preserve]
        private class Manifest
        {
            public List<FileEntry> files;
        }

        public enum FileSyncResult
        {
            UpToDate, Downloaded, DownloadFailed
        }

        /// <summary>
        /// An empty result counts as failure, so a missing manifest is never reported as success,
        /// and one failed file fails the whole sync.
        /// </summary>
        public static bool IsSyncSuccessful(Dictionary<string, FileSyncResult> result)
        {
            return result.Count > 0 && !result.ContainsValue(FileSyncResult.DownloadFailed);
        }

        /// <summary>
        /// Returns only the files that were actually replaced; up-to-date and failed files are left
        /// out.
        /// </summary>
        public static async Task<List<string>> Refresh(string remoteUrl, string syncFolder)
        {
            var syncResults = await SyncFileWithServer(remoteUrl, syncFolder).ConfigureAwait(false);
            var downloadedFiles = new List<string>();
            foreach (var localPath in syncResults.Keys)
            {
                if (syncResults[localPath] == FileSyncResult.Downloaded)
                {
                    downloadedFiles.Add(localPath);
                }
            }

            return downloadedFiles;
        }

        // The front end must use version control to prevent this from being executed multiple times
        public static async Task<Dictionary<string, FileSyncResult>> SyncFileWithServer(string remoteUrl, string syncFolder)
        {
            var localSyncRoot = Combine(kClientRootDir, syncFolder);
            var localManifest = Combine(localSyncRoot, kManifestFile);

            var remoteSyncRoot = Combine(remoteUrl, syncFolder);
            var remoteManifest = Combine(remoteSyncRoot, kManifestFile);
            Debug.Log("[FileSync]Starting sync: " + remoteSyncRoot + " to " + localSyncRoot);

            var syncResults = new Dictionary<string, FileSyncResult>();

            // Download remote manifest
            var result = await HttpDownload.Download(remoteManifest, localManifest, true, 3).ConfigureAwait(false);
            // False means the manifest could not be fetched in three attempts; a 304 answer
            // returns true and keeps the cached manifest.
            if (!result)
            {
                Debug.Log("[FileSync]Sync done");
                return syncResults;
            }

            Manifest manifest;
            try
            {
                // Reads the manifest from disk, so an unchanged cached copy is parsed the same way
                // as a fresh one.
                manifest = JsonConvert.DeserializeObject<Manifest>(File.ReadAllText(localManifest));
            }
            catch (Exception exc)
            {
                Debug.Log("[FileSync]Failed parsing manifest");
                Debug.LogException(exc);
                return syncResults;
            }
            // Forward slashes throughout, so the set compares equal to the normalized disk paths
            // below.
            var fileContainer = new HashSet<string>(manifest.files.ConvertAll(e => Combine(localSyncRoot, e.path.Replace("\\", "/"))));

            Debug.Log(string.Format("[FileSync]Syncing {0} files", manifest.files.Count));

            // First delete the local files that are not listed in the manifest
            // Attenion: Do not delete device-related data
            if (Directory.Exists(localSyncRoot))
            {
                Debug.Log("[FileSync]deleting existing files in [" + localSyncRoot + "]");
                // Deletes anything under the root that is not listed, but keeps manifest.json so
                // the next run can send its hash for the ETag check.
                foreach (var f in Directory.GetFiles(localSyncRoot, "*.*", SearchOption.AllDirectories))
                {
                    var file = f.Replace("\\", "/");
                    if (!file.EndsWith("/" + kManifestFile) && !fileContainer.Contains(file))
                    {
                        Debug.Log("Delete: " + file);
                        File.Delete(file);
                    }
                }
                Debug.Log("[FileSync]delete done");
            }

            // Each manifest item has a: string path, string md5
            await Task.WhenAll(manifest.files.ConvertAll<Task>(async (FileEntry entry) =>
           {
               // Download server file
               var fileUrl = Combine(remoteSyncRoot, entry.path);
               // Path.Combine resolves "../" entries, so a path that leads out of the root is
               // caught by IsInsideFolder and marked failed.
               var localName = Path.Combine(localSyncRoot, entry.path);

               FileSyncResult downloadResult;
               if (IsInsideFolder(localSyncRoot, localName))
               {
                   downloadResult = await downloadFileIfMD5NotMatch(fileUrl, localName, entry.md5).ConfigureAwait(false);
               }
               else
               {
                   Debug.Log("[FileSync]path outside sync folder: " + entry.path);
                   downloadResult = FileSyncResult.DownloadFailed;
               }
               // Continuations after ConfigureAwait(false) may run on different pool threads, and
               // Dictionary is not thread-safe; a path listed twice makes Add throw and faults
               // WhenAll.
               lock (syncResults)
               {
                   syncResults.Add(localName, downloadResult);
               }
           })).ConfigureAwait(false);

            Debug.Log("[FileSync]Sync done");
            return syncResults;
        }

        private static async Task<FileSyncResult> downloadFileIfMD5NotMatch(string fileUrl, string localName, string md5)
        {
            // Compared case-insensitively, since the manifest hash may be hex in either case.
            if (FileUtil.GetMD5HashFromFile(localName).ToLower() != md5.ToLower())
            {
                // The download goes to a separate name so the existing file stays intact if it
                // fails.
                string tmpName = localName + "_2";
                var downloaded = await HttpDownload.Download(fileUrl, tmpName, false, 2).ConfigureAwait(false);
                //ONLY CREATE FILE WHEN DOWNLOAD DONE!
                if (downloaded)
                {
                    // File.Move throws if the destination exists, so the old file is deleted
                    // first.
                    File.Delete(localName);
                    File.Move(tmpName, localName);
                    Debug.Log("[FileSync]Http Download: " + localName);
                    return FileSyncResult.Downloaded;
                }

                File.Delete(tmpName);
                Debug.Log("[FileSync]download fail : " + tmpName);
                return FileSyncResult.DownloadFailed;
            }

            return FileSyncResult.UpToDate;
        }

        // Utility
        private static bool IsInsideFolder(string root, string path)
        {
            // The trailing separator stops sibling folders from matching: for root /data/sync the
            // prefix is "/data/sync/", so /data/sync2/a is rejected and /data/sync/a is accepted;
            // the comparison is case-sensitive.
            var fullRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullRoot, StringComparison.Ordinal);
        }

        private static string Combine(string uri1, string uri2)
        {
            uri1 = uri1.TrimEnd('/');
            uri2 = uri2.TrimStart('/');
            return string.Format("{0}/{1}", uri1, uri2);
        }

        private static string Combine(string uri1, string uri2, string uri3)
        {
            return Combine(uri1, Combine(uri2, uri3));
        }
    }
}

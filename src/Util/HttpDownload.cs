/*
 * Downloads a URL to a local file, writing to a .tmp file first and copying it over the target
 * only once the response stream has been read to the end. The private overload makes one attempt
 * and can send the local file's MD5 as If-None-Match. It treats a 304 Not Modified answer as
 * success and leaves the file untouched. The public overload repeats it until it succeeds or the
 * retry count runs out.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;

namespace CoreKit.Util
{
    public class HttpDownload
    {
        // 访问下载路径， 本地的保存路径， 是否进行md5 比较下载
        private static async Task<bool> Download(string url, string localfile, bool checkEtag)
        {
            // 目录不存在则创建
            FileInfo fileInfo = new FileInfo(localfile);
            // Creates any missing parent folders; nothing happens if they already exist.
            fileInfo.Directory.Create();
            string tempFile = localfile + ".tmp";

            try
            {
                HttpWebRequest myHttpWebRequest = WebRequest.CreateHttp(url);
                // keep alive saves about 50 ms
                myHttpWebRequest.KeepAlive = true;
                // enable response decompression
                myHttpWebRequest.AutomaticDecompression = DecompressionMethods.GZip;

                if (checkEtag)
                {
                    // Etag Checking
                    var localMD5 = FileUtil.GetMD5HashFromFile(localfile);
                    // Sends the local hash in upper case; if the server's ETag differs, the full
                    // file is downloaded.
                    myHttpWebRequest.Headers.Add(HttpRequestHeader.IfNoneMatch, localMD5.ToUpper());
                }
                // HttpWebRequest raises WebException for non-success statuses, including 304,
                // which is why Not Modified is handled in the catch.
                using (WebResponse response = await myHttpWebRequest.GetResponseAsync().ConfigureAwait(false))
                using (Stream netStream = response.GetResponseStream())
                using (FileStream localStream = File.Open(tempFile, FileMode.Create, FileAccess.Write))
                {
                    await netStream.CopyToAsync(localStream).ConfigureAwait(false);
                }
                // Only a whole download replaces the local file.
                File.Copy(tempFile, localfile, true);
                File.Delete(tempFile);
                return true;
            }
            catch (WebException webExc)
            {
                // The error response is released when the catch ends.
                using var errorResponse = webExc.Response;
                if (checkEtag)
                {
                    var resp = errorResponse as HttpWebResponse;
                    // A 304 is accepted only when the ETag was sent; without it, the same status
                    // counts as failure.
                    if (resp?.StatusCode == HttpStatusCode.NotModified)
                    {
                        Debug.Log("File not changed: " + localfile);
                        return true;
                    }
                }
                Debug.Log(webExc);
                // expected if file not exist
                return false;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // Any other error also yields false, so the public overload may try again.
                return false;
            }
        }

        public static async Task<bool> Download(string url, string localfile, bool checkEtag = false, int retry = 0)
        {
            while (true)
            {
                // The count is decremented after each failure: retry 3 allows three attempts, 2
                // allows two, and 0 or 1 allows one.
                if (await Download(url, localfile, checkEtag).ConfigureAwait(false))
                {
                    return true;
                }

                // download fail and no more retry
                if (--retry < 1)
                {
                    return false;
                }
            }
        }
    }
}

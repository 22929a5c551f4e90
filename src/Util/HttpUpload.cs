/*
 * Posts one file as a multipart/form-data request under the form field "file" and returns the
 * server's reply as a UTF-8 string. The whole file is read into memory and framed by a boundary
 * built from the current tick count in hex. It is written to the request stream before the
 * response is read, and request errors reach the caller as exceptions.
 */
using System;
using System.Text;
using System.IO;
using System.Net;

namespace CoreKit.Util
{
    public class HttpUpload
    {
        /// <summary>  
        /// HTTP POST方式上传文件  
        /// </summary>  
        /// <param name="url">URL</param>  
        /// <param name="path">文件路径</param>  
        public static string Upload(string url, string path)
        {
            string result;
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.CookieContainer = new CookieContainer();
            req.AllowAutoRedirect = true;
            req.Method = "POST";

            string boundary = DateTime.Now.Ticks.ToString("X"); // 随机分隔线
            req.ContentType = "multipart/form-data;charset=utf-8;boundary=" + boundary;

            // The CRLF before the first boundary falls in the preamble; the closing boundary ends
            // with "--" to mark the last part.
            byte[] beginBoundary = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endBoundary = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            // Both backslash and forward slash separators are stripped, leaving the bare filename.
            string fileName = path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);

            // The part headers end with a blank line (CRLF CRLF), after which the raw file bytes
            // follow.
            byte[] fileHeader = Encoding.UTF8.GetBytes(string.Format("Content-Disposition:form-data;name=\"file\";filename=\"{0}\"\r\nContent-Type:application/octet-stream\r\n\r\n", fileName));

            byte[] fileContent = FileUtil.ReadByte(path);

            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(beginBoundary, 0, beginBoundary.Length);
                stream.Write(fileHeader, 0, fileHeader.Length);
                stream.Write(fileContent, 0, fileContent.Length);
                stream.Write(endBoundary, 0, endBoundary.Length);
            }

            // GetResponse throws WebException on an error status, so result only ever holds a
            // successful reply.
            using (WebResponse response = req.GetResponse())
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }
    }
}

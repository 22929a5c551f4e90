/*
 * Buffers Unity log messages from any thread and posts them in batches to a log server as numbered
 * text bodies, gzipped when large and tagged with a session ID. Start flushes whatever an earlier
 * session left and then subscribes to Application.logMessageReceivedThreaded. Each line is
 * formatted with thread ID, timestamp and a one-letter level, then queued. A flush happens when a
 * line arrives more than a minute after the last flush or with over 500 lines queued, or on Stop.
 * Only one flush runs at a time; it drains the queue and posts the batch with up to three
 * attempts.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;

namespace CoreKit.Util
{
    public class LogCollector
    {
        // 每分钟flush并上报一次
        private const float FLUSH_INTERVAL = 60;
        // 每500行flush并上报一次
        private const int FLUSH_LINES = 500;

        /// <summary>
        /// A concurrent queue, because the threaded log callback can fire on any thread.
        /// </summary>
        private readonly ConcurrentQueue<String> logLines = new ConcurrentQueue<String>();
        private DateTime lastFlushTime = DateTime.Now;
        private string serverURL;
        private string sessionID;

        private int logId = 0;
        /// <summary>
        /// Manual markers get the level letter L, which no Unity log type maps to.
        /// </summary>
        public void Label(string text)
        {
            // {1:s} prints the sortable form yyyy-MM-ddTHH:mm:ss in local time.
            var wrappedText = String.Format("[{0}] {1:s} L {2}", Thread.CurrentThread.ManagedThreadId, DateTime.Now, text);
            ReceivedLog(wrappedText);
        }

        private int isFlushing;
        public async void Flush()
        {
            // Exchange returns the old value, so a second caller sees 1 and leaves; its lines stay
            // queued until the next trigger.
            if (Interlocked.Exchange(ref isFlushing, 1) == 1)
            {
                //already enter
                return;
            }

            // Reset even when the queue is empty, so the one-minute interval starts over.
            lastFlushTime = DateTime.Now;
            if (logLines.IsEmpty)
            {
                Interlocked.Exchange(ref isFlushing, 0);
                return;
            }

            var buff = new System.Collections.Generic.List<String>(logLines.Count);
            // Lines enqueued by other threads while draining may join this batch.
            while (true)
            {
                if (!logLines.TryDequeue(out var line))
                {
                    break;
                }
                buff.Add(line);
            }

            await postLogTextToServer(buff).ConfigureAwait(false);

            // Cleared only after the post, retries included, has finished, so two batches are
            // never sent at once.
            Interlocked.Exchange(ref isFlushing, 0);
        }
        public void Start(string serverPostURL, string sessionID)
        {
            // Stop flushes the remaining lines while the previous URL and session are still in the
            // fields.
            Stop();

            this.serverURL = serverPostURL;
            this.sessionID = sessionID;

            // Removing first keeps repeated Start calls from subscribing the handler twice.
            Application.logMessageReceivedThreaded -= ReceivedUnityLog;
            Application.logMessageReceivedThreaded += ReceivedUnityLog;
        }

        public void Stop()
        {
            Application.logMessageReceivedThreaded -= ReceivedUnityLog;
            Flush();
        }

        private class LogPostResult
        {
            public int err;
            public string msg;
        }

        private async Task postLogTextToServer(System.Collections.Generic.List<string> lines)
        {
            // The ID, session and URL are captured before the first await, so the batch and every
            // retry go out with the session that logged them, even if Start changes the fields.
            var local_logId = Interlocked.Increment(ref logId).ToString();
            var local_sessionID = sessionID;
            var local_serverURL = serverURL;
            // do not block update
            var txt = await Task.Run(() =>
            {
                // The join runs on the thread pool so a large batch does not hold up the calling
                // thread.
                return string.Join("\n", lines);
            }).ConfigureAwait(false);

            var (encoding, body) = Compress(Encoding.UTF8.GetBytes(txt));

            var attempts = 3;
            // Three attempts; after each failed one the delay is (3 - attempts + 2) * 113 ms with
            // attempts already decremented, so 339, 452 and then 565 ms.
            while (attempts-- > 0)
            {
                try
                {
                    var req = WebRequest.CreateHttp(local_serverURL);
                    req.Method = "POST";
                    req.AllowAutoRedirect = true;
                    req.KeepAlive = true;
                    req.ContentType = "text/plain";
                    req.Headers.Add("LOG-ID", local_logId);
                    req.Headers.Add("SESSION-ID", local_sessionID);
                    if (encoding != null)
                    {
                        req.Headers.Add(HttpRequestHeader.ContentEncoding, encoding);
                    }

                    using (var s = await req.GetRequestStreamAsync().ConfigureAwait(false))
                    {
                        await s.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                    }

                    using (var response = await req.GetResponseAsync().ConfigureAwait(false))
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        // The reply is parsed as JSON with err and msg; any non-null reply ends
                        // the loop, and a non-zero err is logged but not retried.
                        var result = JsonConvert.DeserializeObject<LogPostResult>(await streamReader.ReadToEndAsync().ConfigureAwait(false));
                        if (result != null)
                        {
                            if (result.err != 0)
                            {
                                Debug.Log(string.Format("failed post to log server, err {0}: {1}", result.err, result.msg));
                            }

                            return;
                        }
                        // An empty or null reply skips the delay and goes straight to the next
                        // attempt.
                        continue;
                    }
                }
                catch (WebException exc)
                {
                    exc.Response?.Dispose();
                    switch (exc.Status)
                    {
                        // retry on connection problems
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.ReceiveFailure:
                        case WebExceptionStatus.SendFailure:
                        case WebExceptionStatus.ConnectionClosed:
                        case WebExceptionStatus.KeepAliveFailure:
                            // Only these connection-level statuses lead to a delay and a retry;
                            // any other status, such as an HTTP error, ends the upload without the
                            // lost-log message.
                            break;
                        default:
                            return;
                    }
                }
                catch (Exception)
                {
                }

                // when server has service downgrade
                await Task.Delay((3 - attempts + 2) * 113).ConfigureAwait(false);
            }

            // Reached only after all three attempts have been used up.
            Debug.Log("Failed to upload log " + local_logId + " to " + local_serverURL + "/" + local_sessionID + ", log Lost");
        }

        /// <summary>
        /// Bodies under 500 bytes are sent as they are, with a null encoding so no Content-Encoding
        /// header is added.
        /// </summary>
        private static (string, byte[]) Compress(byte[] data)
        {
            // too small to compress
            if (data.Length < 500)
            {
                return (null, data);
            }
            return ("gzip", CompressGzip(data));
        }

        private static byte[] CompressGzip(byte[] data)
        {
            var ms = new MemoryStream();
            // The gzip stream must be disposed before ToArray so its trailer is written; ToArray
            // still works on the closed MemoryStream.
            using (var gzip = new GZipStream(ms, CompressionLevel.Fastest))
            {
                gzip.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }

        private string LogTypeToString(LogType type)
        {
            // Error and Exception share the letter E.
            switch (type)
            {
                case LogType.Assert:
                    return "A"; // Assert
                case LogType.Error:
                    return "E"; // Error
                case LogType.Exception:
                    return "E"; // Error
                case LogType.Warning:
                    return "W"; // Warning
                case LogType.Log:
                    return "I"; // Information
                default:
                    return "V";
            }
        }

        private void ReceivedUnityLog(string line, string stackTrace, LogType type)
        {
            var wrappedText = String.Format("[{0}] {1:s} {2} {3}"
            , Thread.CurrentThread.ManagedThreadId
            , DateTime.Now
            , LogTypeToString(type)
            , line
            );
            // Stack traces are kept for every type except plain Log and are added as further lines
            // of the same entry.
            if (type != LogType.Log && !String.IsNullOrEmpty(stackTrace))
            {
                wrappedText = String.Join("\n", new string[] { wrappedText, stackTrace });
            }
            ReceivedLog(wrappedText);
        }

        private void ReceivedLog(string line)
        {
            logLines.Enqueue(line);
            // There is no timer: the 501st queued line triggers a flush, but after a quiet minute
            // the flush waits for the next line.
            if (DateTime.Now.Subtract(lastFlushTime).TotalSeconds > FLUSH_INTERVAL || logLines.Count > FLUSH_LINES)
            {
                Flush();
            }
        }
    }
}

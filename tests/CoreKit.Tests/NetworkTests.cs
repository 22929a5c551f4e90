/*
 * Exercises file sync, HTTP download and upload, and log shipping against a LocalServer rooted in
 * a fresh folder beside the persistent data path. Each test builds server content with Serve and
 * Manifest, then drives FileSync, HttpDownload, HttpUpload or LogCollector and checks both the
 * returned values and what the server recorded in Requests and Logs. The manifest lists each
 * relative path with the uppercase hex MD5 of its UTF-8 text. Log posts happen in the background,
 * so their effects are awaited by polling with WaitFor. The constructor resets Hub before starting
 * the server, so every test begins from a clean hub.
 */
using System;

using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CoreKit.Util;
using HostSide;
using UnityEngine;
using Xunit;
using static CoreKit.Util.FileSync;

namespace CoreKit.Tests
{
    public sealed class NetworkTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix is new for each test instance, so every test gets its own server folder.
        /// Going up with ".." puts the served files outside the local folders that the sync writes
        /// into.
        /// </summary>
        readonly string serverRoot = Path.Combine(Application.persistentDataPath, "..", "server" + Guid.NewGuid().ToString("N"));
        readonly LocalServer server;

        public NetworkTests()
        {
            Hub.Reset();
            server = new LocalServer(serverRoot, LocalServer.FreePort());
        }

        public void Dispose() => server.Dispose();

        /// <summary>
        /// Creates the parent folders of a relative server path before writing, so
        /// Serve("res/sub/b.txt", ...) first makes res/sub under serverRoot.
        /// </summary>
        void Serve(string path, string content) =>
            File.WriteAllText(Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(serverRoot, path))).FullName + "/" + Path.GetFileName(path), content);

        /// <summary>
        /// Hashes the UTF-8 bytes and renders them as uppercase hex, the form the manifest carries
        /// for comparison with local files.
        /// </summary>
        static string Md5(string content) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(content)));

        /// <summary>
        /// Produces {"files":[{"path":...,"md5":...}]}, hashing the given content and not the file
        /// on the server, so the two can be made to disagree on purpose.
        /// </summary>
        void Manifest(string folder, params (string path, string content)[] files) =>
            Serve(folder + "/manifest.json", Newtonsoft.Json.JsonConvert.SerializeObject(new { files = files.Select(f => new { f.path, md5 = Md5(f.content) }) }));

        /// <summary>
        /// Polls every 20 ms for about 10 seconds, then asserts once more. A condition that turns
        /// true just after the deadline still passes, and one that never does fails the test.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 10) Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public async Task SyncDownloadsKeepsMatchesAndDeletesUnlisted()
        {
            var local = Path.Combine(Application.persistentDataPath, "res");
            Directory.CreateDirectory(local + "/sub");
            File.WriteAllText(local + "/sub/b.txt", "bee");
            File.WriteAllText(local + "/stale.txt", "old");
            Serve("res/a.txt", "ay");
            Serve("res/sub/b.txt", "bee");
            Manifest("res", ("a.txt", "ay"), ("sub/b.txt", "bee"));

            // The result is keyed by full local path under persistentDataPath/res: b.txt already
            // matches, a.txt is missing and stale.txt is unlisted.
            var result = await SyncFileWithServer(server.Url, "res");

            Assert.Equal(FileSyncResult.Downloaded, result[local + "/a.txt"]);
            Assert.Equal(FileSyncResult.UpToDate, result[local + "/sub/b.txt"]);
            Assert.Equal("ay", File.ReadAllText(local + "/a.txt"));
            Assert.False(File.Exists(local + "/stale.txt"));
            Assert.True(IsSyncSuccessful(result));

            // Changing the served text and its manifest hash leaves a.txt as the only mismatch, so
            // Refresh is expected to report just that path.
            Serve("res/a.txt", "ay2");
            Manifest("res", ("a.txt", "ay2"), ("sub/b.txt", "bee"));
            Assert.Equal(new[] { local + "/a.txt" }, await Refresh(server.Url, "res"));
        }

        [Fact]
        public async Task SyncFailsOutsideTheFolderAndWithoutManifest()
        {
            // A manifest entry that climbs out of the folder with ".." is reported as
            // DownloadFailed rather than silently skipped.
            Manifest("bad", ("../x.txt", "x"));

            var bad = await SyncFileWithServer(server.Url, "bad");
            // A folder with no manifest yields an empty result, and an empty result does not count
            // as a successful sync.
            var none = await SyncFileWithServer(server.Url, "none");

            Assert.Equal(FileSyncResult.DownloadFailed, bad.Values.Single());
            Assert.False(IsSyncSuccessful(bad));
            Assert.Empty(none);
            Assert.False(IsSyncSuccessful(none));
        }

        [Fact]
        public async Task DownloadKeepsAnUnchangedFileAndRetriesAMissingOne()
        {
            Serve("d.txt", "dee");
            var local = Path.Combine(Application.persistentDataPath, "d.txt");
            File.WriteAllText(local, "dee");
            // A fixed old write time shows whether the download rewrote the file. With the third
            // argument true, a local file with the same content is expected to stay untouched.
            var written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(local, written);

            Assert.True(await HttpDownload.Download(server.Url + "/d.txt", local, true));
            // The last argument 3 matches the three GET requests for the missing file asserted
            // below. False comes back once all of them fail.
            Assert.False(await HttpDownload.Download(server.Url + "/missing.txt", local + "2", false, 3));

            Assert.Equal(written, File.GetLastWriteTimeUtc(local));
            Assert.Equal(3, server.Requests.Count(r => r == "GET /missing.txt"));
        }

        [Fact]
        public void UploadReturnsTheServersAnswer()
        {
            var file = Path.Combine(Application.persistentDataPath, "up.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 0, 255 });

            // The server answers an upload with the stored file name and keeps the bytes
            // unchanged, including the zero and 255.
            Assert.Equal("up.bin", HttpUpload.Upload(server.Url + "/upload", file));
            Assert.Equal(new byte[] { 1, 2, 0, 255 }, File.ReadAllBytes(Path.Combine(serverRoot, "up.bin")));
        }

        [Fact]
        public void LogsReachTheServerOnStopAndGzipPast500Bytes()
        {
            var collector = new LogCollector();
            collector.Start(server.Url + "/log", "s1");
            Debug.LogWarning(new string('w', 200000));
            // Starting again under a new session flushes what was gathered under s1. That batch is
            // far past 500 bytes, so it is posted gzipped.
            collector.Start(server.Url + "/log", "s2");
            // A flush while one is still posting returns at once, so the next Stop waits for it.
            WaitFor(() => server.Logs.Count == 1 && (int)typeof(LogCollector).GetField("isFlushing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(collector) == 0);
            Debug.Log("hello");
            collector.Label("mark");
            collector.Stop();
            WaitFor(() => server.Logs.Count == 2);

            var large = server.Logs.First();
            // LogId counts this collector's posts, so the batch that follows has id 2 even though
            // its session differs.
            Assert.Equal(("1", "s1", true), (large.LogId, large.SessionId, large.Gzipped));
            Assert.Contains(" W " + new string('w', 200000), large.Text);
            var small = server.Logs.Last();
            Assert.Equal(("2", "s2", false), (small.LogId, small.SessionId, small.Gzipped));
            Assert.Contains(" I hello", small.Text);
            Assert.Contains(" L mark", small.Text);
        }

        [Fact]
        public void LogsFlushPast500LinesAndAreDroppedWhenTheServerIsDown()
        {
            var collector = new LogCollector();
            collector.Start(server.Url + "/log", "s1");
            // 501 lines pass the 500-line limit, so a post goes out without any Stop, and it
            // already holds the last line.
            for (var i = 0; i < 501; i++) Debug.Log("line " + i);
            WaitFor(() => server.Logs.Count == 1);
            Assert.Contains("line 500", server.Logs.Single().Text);

            collector.Stop();
            var down = new LogCollector();
            // Nothing listens on a freshly freed port, so this post fails.
            down.Start($"http://127.0.0.1:{LocalServer.FreePort()}/log", "s2");
            Debug.Log("lost");
            down.Stop();
            // The pause gives the failed post time to finish before the collector is restarted.
            Thread.Sleep(1500);
            down.Start(server.Url + "/log", "s3");
            Debug.Log("after");
            down.Stop();
            WaitFor(() => server.Logs.Count == 2);

            // The collector's next post arrives with id 2, so the failed post used id 1, and its
            // lines are not resent.
            Assert.Equal(("2", "s3"), (server.Logs.Last().LogId, server.Logs.Last().SessionId));
            Assert.DoesNotContain("lost", server.Logs.Last().Text);
        }
    }
}

/*
 * Runs once when the test assembly loads, before any test, and points the persistent and streaming
 * paths at new folders under the system temp directory. Parallel test runs are turned off for the
 * assembly because the tests share these folders and the static Hub state.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoreKit.Tests
{
    static class TestSetup
    {
        /// <summary>The stand-in's persistent and streaming-assets paths, in a fresh folder for the run.</summary>
        [ModuleInitializer]
        internal static void PointPathsAtTempFolder()
        {
            // The Guid makes the root unique per run, so leftovers from an earlier run are never
            // read.
            var root = Path.Combine(Path.GetTempPath(), "CoreKit.Tests." + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(root, "persistent")).FullName;
            Application.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(root, "streaming")).FullName;
        }
    }
}

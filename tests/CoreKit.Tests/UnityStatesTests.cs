/*
 * Round-trips UnityStates through its file in the internal persistent path: a first load creates
 * the file, saved values reload intact, the stored key does not appear in the file's text, and
 * ClearStates empties what the next load returns.
 */
using System.IO;
using CoreKit.Config;
using CoreKit.Util;
using Xunit;

namespace CoreKit.Tests
{
    public class UnityStatesTests
    {
        [Fact]
        public void StatesPersistEncryptedAndClear()
        {
            var path = Path.Combine(FileUtil.InternalPersistentPath, "unity_state");
            // Deleting first makes GetStates start from nothing, which it answers with empty
            // states and a newly written file.
            File.Delete(path);

            var states = UnityStates.GetStates();
            Assert.Empty(states.States);
            Assert.True(File.Exists(path));

            states.States["lang"] = "zh";
            states.HasAgreePrivatePolicy = true;
            states.SaveStates();
            var loaded = UnityStates.GetStates();
            Assert.Equal("zh", loaded.States["lang"]);
            Assert.True(loaded.HasAgreePrivatePolicy);
            // Recording agreement sets HasAgreePrivatePolicy and turns NeedAgreePrivatePolicy off.
            Assert.False(loaded.NeedAgreePrivatePolicy);
            Assert.DoesNotContain("lang", File.ReadAllText(path));

            loaded.ClearStates();
            Assert.Empty(UnityStates.GetStates().States);
        }
    }
}

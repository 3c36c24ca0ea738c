/*
 * Checks that ManifestDatahashKVS keeps hashes in its file across reopening and that
 * DeleteByPrefix matches the prefix literally. "card_" removes card_1 and card_2 but keeps cardX3,
 * so the underscore is not a wildcard. GetAll returns the rest in key order, and a deleted key
 * reads back as an empty string.
 */
using System.IO;
using Cute;
using Xunit;

namespace Wizard.Tests.Network
{
    public class ManifestDatahashKVSTests
    {
        [Fact]
        public void HashesAreKeptInTheFileAndDeletedByALiteralPrefix()
        {
            string path = Path.Combine(Path.GetTempPath(), "kvs-" + Path.GetRandomFileName(), "manifest.db");
            using (ManifestDatahashKVS kvs = new ManifestDatahashKVS(path))
            {
                kvs.Set(new System.Collections.Generic.Dictionary<string, string>
                {
                    { "card_1", "aaa" }, { "card_2", "bbb" }, { "cardX3", "ccc" }, { "sound_1", "ddd" },
                });
                kvs.DeleteByPrefix("card_");
                Assert.Equal(new[] { "cardX3", "sound_1" }, kvs.GetAll());
            }
            using (ManifestDatahashKVS reopened = new ManifestDatahashKVS(path))
            {
                Assert.Equal("ddd", reopened.Get("sound_1"));
                Assert.Equal("", reopened.Get("card_1"));
            }
        }
    }
}

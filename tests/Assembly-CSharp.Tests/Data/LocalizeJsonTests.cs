using System.Collections.Generic;
using Wizard;
using Xunit;

namespace Wizard.Tests.Data
{
    /// <summary>
    /// Localized text files: a plain text stands for every language, a per-language entry gives
    /// the text language's own, and a later file replaces earlier texts of the same key.
    /// </summary>
    public sealed class LocalizeJsonTests
    {
        [Fact]
        public void TextIsTakenInTheTextLanguageAndLaterFilesWin()
        {
            var dic = new Dictionary<string, string>();
            LocalizeJson.Parse(dic, "Eng", "{\"Common_0001\":\"OK\",\"Common_0002\":{\"Jpn\":\"はい\",\"Eng\":\"Yes\"},\"Common_0003\":{\"Jpn\":\"いいえ\"}}", false);
            LocalizeJson.Parse(dic, "Eng", "{\" Common_0001 \":\"Done\"}", true);

            Assert.Equal("Done", dic["Common_0001"]);
            Assert.Equal("Yes", dic["Common_0002"]);
            Assert.False(dic.ContainsKey("Common_0003"));
        }
    }
}

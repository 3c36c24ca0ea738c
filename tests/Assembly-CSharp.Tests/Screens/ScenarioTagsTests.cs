using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The tags of a scenario: a jump finds where its tag was registered last.
    /// </summary>
    public sealed class ScenarioTagsTests
    {
        [Fact]
        public void AJumpGoesWhereItsTagWasRegisteredLast()
        {
            var tags = new ScenarioTagsManager();
            tags.RegisterTagData(new ScenarioTagData("loop", 3));
            tags.RegisterTagData(new ScenarioTagData("end", 9));
            tags.RegisterTagData(new ScenarioTagData("loop", 5));

            Assert.Equal(5, tags.FindTagData("loop").CommandExecListIndex);
            Assert.Equal(9, tags.FindTagData("end").CommandExecListIndex);
            Assert.Null(tags.FindTagData("missing"));

            tags.Clear();
            Assert.Null(tags.FindTagData("end"));
        }
    }
}

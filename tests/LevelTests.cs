/*
 * Checks that the Level106 scene, when sent OnLevelStart, reports its own start and never names
 * the following level.
 */
using Xunit;

public class LevelTests
{
    [Fact]
    public void LevelSceneAnswersOnLevelStartWithItsOwnLine()
    {
        using (var host = new TestHost("Level106"))
        {
            string said = host.Do("OnLevelStart");
            Assert.Contains("Level106 Started", said);
            Assert.DoesNotContain("Level107", said);
        }
    }
}

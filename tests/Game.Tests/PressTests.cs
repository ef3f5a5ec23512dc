using Xunit;

// The host's typed presses: a window opened, a label read, a wrong name refused while the game goes on.
public class PressTests
{
    [Fact]
    public void TypedLinesPressButtonsAndShowLabels()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.Equal("MainStatusPanel.GoldLabel = \"" + MainStatusPanel.Instance.GoldLabel.text + "\"", Presses.Run("MainStatusPanel.GoldLabel"));
            Assert.Null(Presses.Run("Interface.OpenSettingWindow"));
            Assert.Equal("SettingWindow.gameObject = active", Presses.Run("SettingWindow.gameObject"));
            Assert.Equal("no script 'Nope'", Presses.Run("Nope.Open"));
            Assert.Equal("no active QuestWindow", Presses.Run("QuestWindow.CloseWindow"));
        }
    }
}

using EnginePlayer;
using Xunit;

[Collection("Player")]
public class SceneTests
{
    public SceneTests()
    {
        Player.Reset();
        Scenes.Register();
    }

    [Fact]
    public void PauseMenuExitButtonSlidesTheMenuOut()
    {
        Player.LoadScene("DrivingRangePC");
        Player.Frames(2);
        Player.Press("PauseMenu", "Show");
        var slide = Player.Find("PauseMenu").GetComponent<ShowHideSlideAnimationController>();
        Assert.True(slide.IsShown);

        Player.Click("PauseMenu/_exitButton");

        Assert.False(slide.IsShown);
        Assert.True(Player.Errors.Count == 0, string.Join("\n", Player.Errors));
    }
}

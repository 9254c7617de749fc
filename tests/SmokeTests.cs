using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void EventSelectOpens()
    {
        UnityEngine.EngineHost.LoadFirstScene("Event Select");
        Frames(30);
        Assert.Equal("0 / 900", Text("Event Select/signs/slot1/rock_bar/Sign/sign_normal/progress"));
        Tap("Event Select/next");
        Frames(30);
    }
}

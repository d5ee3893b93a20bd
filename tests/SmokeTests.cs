using UnityEngine;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void HubLoads()
    {
        Play.Reset();
        Engine.Load("Hub And Teleporters");
        Play.Frames(2);
        Assert.Contains("20/20", Play.Texts);
    }
}

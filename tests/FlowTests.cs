// The boot and the loading screen (jobs F1 and F3), run through the host as a player starts the game.
using UnityEngine;
using Xunit;

public class FlowTests
{
    [Fact]
    public void F1_Boot()
    {
        var run = new GameRun().Start();
        Assert.Equal("logo", run.Scene);
        run.Do("wait 0.1");
        // LogoSceneCtrl.Start: the purchase callbacks are registered and the ad dates are set up.
        Assert.Contains(InAppManager.PURCHASE_IDENTIFIER + ".diamond_6", InAppManager.Instance.liBuyFuncs.Keys);
        Assert.Equal(30, Application.targetFrameRate);
        run.WaitFor("title", 5f);
    }

    [Fact]
    public void F3_Loading()
    {
        var run = new GameRun().Start();
        run.WaitFor("loading", 10f);
        var gage = Object.FindObjectOfType<LoadingSceneCtrl>().gage;
        run.Do("wait 0.5");
        Assert.InRange(gage.fillAmount, 0.01f, 1f);
        run.WaitFor(AppData.strNextScene, 10f);
        Assert.Equal("story", run.Scene);
    }
}

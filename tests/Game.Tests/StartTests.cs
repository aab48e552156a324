using Xunit;

public class StartTests
{
    [Fact]
    public void StartRunsSceneStartThenRestartThenLobby()
    {
        using var run = new GameRun();
        Assert.Equal(0, run.Play("wait 300", "quit"));
        int start = run.IndexOf("scene loaded: SceneStart");
        int restart = run.IndexOf("scene loaded: SceneRestart", start + 1);
        int lobby = run.IndexOf("scene loaded: SceneLobby2", restart + 1);
        Assert.True(start >= 0 && restart > start && lobby > restart, string.Join("\n", run.Log));
    }
}

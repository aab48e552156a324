using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
public class StoryScratchTests
{
    readonly ITestOutputHelper output;
    public StoryScratchTests(ITestOutputHelper o) { output = o; }
    [Fact]
    public void Scratch()
    {
        using var run = new GameRun();
        var m = typeof(StoryTests).GetMethod("OpenChapter", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        m.Invoke(null, new object[] { run, 0, null });
        var d = typeof(StoryTests).GetMethod("Do", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        d.Invoke(null, new object[] { new[] { "tap SceneStoryManager.OnScreenTap", "tap SceneStoryManager.OnScreenTap" } });
        var s = Account.Instance2.GetActiveStory2(-1);
        output.WriteLine("before leave: idx=" + Account.Instance2.ActiveAnthologyIndex + " state=" + (s?.Body.AvatarName ?? "null").Length + " prog=" + s?.Header.Progress[0] + "," + s?.Header.Progress[1]);
        d.Invoke(null, new object[] { new[] { "tap SceneStoryManager.OnBackClick" } });
        UnityEngine.EngineHost.Steps(100);
        s = Account.Instance2.GetStorySaveSafe(0, -1);
        output.WriteLine("after leave: idx=" + Account.Instance2.ActiveAnthologyIndex + " state=" + (s?.Body.AvatarName ?? "null").Length + " prog=" + s?.Header.Progress[0] + "," + s?.Header.Progress[1]);
        File.WriteAllLines("/tmp/story-scratch.log", run.Log);
    }
}

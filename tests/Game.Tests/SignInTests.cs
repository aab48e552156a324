using Xunit;
using Xunit.Abstractions;

public class SignInTests
{
    readonly ITestOutputHelper output;
    public SignInTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Probe()
    {
        using var run = new GameRun();
        run.Play("wait 300", "scene", "quit");
        System.IO.File.WriteAllLines("/tmp/signin-scratch/log.txt", run.Log);
    }
}

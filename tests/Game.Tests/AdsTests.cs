using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class AdsTests
{
    readonly ITestOutputHelper output;
    public AdsTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Probe()
    {
        using var run = new GameRun();
        run.Play("wait 300");
        output.WriteLine("level=" + Account.Instance2?.Level + " nm=" + Account.Instance2?.NextMilestone + " score=" + Account.Instance2?.CurrentScore.Value());
        output.WriteLine("geo=" + GeoLocationManager.GetCountryCode() + " resolved=" + GeoLocationManager.GeoResolved());
        output.WriteLine("sched=" + GleyPushNotifications.NotificationManager.Scheduled.Count);
        foreach (var l in run.Log.Where(l => l.Contains("otification") || l.Contains("LevelPlay") || l.Contains("geo") || l.Contains("error") || l.Contains("xception"))) output.WriteLine(l);
    }
}

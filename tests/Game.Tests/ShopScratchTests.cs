using System;
using System.IO;
using com.shephertz.app42.paas.sdk.csharp;
using SimpleJSON;
using Xunit;

public class ShopScratchTests
{
    [Fact]
    public void Probe()
    {
        using var run = new GameRun();
        run.Play("wait 300");
        var reply = App42API.BuildCustomCodeService().RunJavaCode("basicSync", (JSONObject)JSON.Parse("{\"req\":[{\"rt\":\"basicSync\",\"p\":{}},{\"rt\":\"processTransaction\",\"p\":{\"Store\":\"StandIn\",\"TransactionID\":\"t1\",\"ProductId\":\"diamonds_large\",\"Payload\":\"\",\"productId\":\"diamonds_large\"}}]}"));
        string result = reply.ToString();
        try { BackendOperationsManager.Instance2.ProcessApp42Success(reply, false, ""); }
        catch (Exception e) { result += "\n" + e; }
        File.WriteAllText("/tmp/shop-scratch/probe.txt", result);
    }
}

// The wheel of fortune: a spin spends a key, and the server's spinWheel answer names the reward;
// WheelItem then stops the wheel on that reward's slot (ten slots of 36 degrees).
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class WheelTests
{
    static readonly BindingFlags Own = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>A WheelItem with every serialized field given an object of its type, as in the lobby prefab.</summary>
    static (WheelItem wheel, GameObject rotor) Wheel()
    {
        var go = new GameObject("Wheel");
        go.SetActive(false);
        var wheel = go.AddComponent<WheelItem>();
        foreach (FieldInfo f in typeof(WheelItem).GetFields(Own))
        {
            if (f.GetCustomAttribute<SerializeField>() == null) continue;
            var part = new GameObject(f.Name);
            part.transform.SetParent(go.transform);
            if (f.FieldType == typeof(GameObject)) f.SetValue(wheel, part);
            else if (f.FieldType == typeof(ImageFrameAnimation))
            {
                part.AddComponent<UnityEngine.UI.Image>();
                f.SetValue(wheel, part.AddComponent<ImageFrameAnimation>());
            }
            else f.SetValue(wheel, part.AddComponent(f.FieldType));
        }
        return (wheel, (GameObject)typeof(WheelItem).GetField("wheelAnimation", Own).GetValue(wheel));
    }

    [Fact]
    public void SpinSpendsAKeyAndStopsTheWheelOnTheRewardTheServerNames()
    {
        using var run = new GameRun();
        run.Play("wait 300");
        // the lobby's data bundles (from the content depot, none here): the star frames, the theme count
        AssetsManager.Instance2.profileDataAsset4 = ScriptableObject.CreateInstance<AssetProfileData4>();
        AssetsManager.Instance2.profileDataAsset4.wheelStarsSprites = new List<Sprite>();
        AssetsManager.Instance2.lobbyDataAsset = ScriptableObject.CreateInstance<AssetLobbyData>();
        // the drop-chance table (getDropChancesBalance) the wheel shows the odds from
        SheetTable.Instance.SetRows((JSONArray)JSON.Parse("[{\"it\":\"wofResourcesCard2\",\"dc\":5,\"dcx\":10,\"dcx3\":15}]"));
        var (wheel, rotor) = Wheel();
        wheel.gameObject.SetActive(true);
        EngineHost.Steps(2);
        Account.Instance2.Keys.SetValue(3);

        wheel.OnSpinWheelButtonPointerDown();
        wheel.OnSpinWheelButtonPointerUp();
        Assert.Equal(2, Account.Instance2.Keys.Value());

        // the server's answer names the reward: a rare card (reward 7), card 3 (the stand-in server
        // names none, so its own later answer keeps this one)
        var reply = (JSONObject)JSON.Parse("{\"res\":[{\"rt\":\"spinWheel\",\"p\":{\"rsl\":1,\"it\":7,\"a\":1,\"cid\":3}}]}");
        BackendOperationsManager.Instance2.ProcessApp42Success(reply, false, "");
        EventDispatcher.Instance.Dispatch(WheelItem.onBackendRequestSpinWheelSuccess, 0f);
        EngineHost.Steps(300);

        Assert.Equal(WheelOfFortuneReward.wofResourcesCard2, (WheelOfFortuneReward)WheelItem.spinWheelReward);
        Assert.Equal(3, WheelItem.spinWheelCardIndex);
        Assert.Equal(360f - 4 * 36f, rotor.transform.localEulerAngles.z, 1); // rare card: slot 4
        SheetTable.Instance.SetRows(null);
        WheelItem.spinWheelReward = 0; WheelItem.spinWheelCardIndex = -1; WheelItem.spinWheelResult = 0;
    }
}

/*
 * Checks the Odin binary formatters for Vector2Int and Vector3Int, then runs sample and demo
 * components from the UniRx, Facebook and VoxelBusters packages inside the services fixture. The
 * UniRx test serves pages from a local web server and reads the results back from Unity's log. The
 * Facebook and VoxelBusters test drives the examples through MenuBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Facebook.Unity.Example;
using NUnit.Framework;
using Sirenix.Serialization;
using UniRx;
using UniRx.Examples;
using UnityEngine;
using VoxelBusters.NativePlugins.Demo;

/// <summary>Issue 12, jobs 2 to 4: the Odin formatters and the SDK samples of the first commit.</summary>
public class SdkExampleTests : ServicesFixture
{
    [Test]
    public void OdinFormatters_WriteAndReadVector2IntAndVector3Int()
    {
        var flat = new Vector2Int(3, -4);
        var deep = new Vector3Int(7, 0, -9);
        var bytes = SerializationUtility.SerializeValue(deep, DataFormat.Binary);
        // The byte count pins the binary layout, so a change to the Vector3Int formatter fails
        // here before the round trip is even checked.
        Assert.AreEqual(27, bytes.Length, "three bare ints");
        Assert.AreEqual(deep, SerializationUtility.DeserializeValue<Vector3Int>(bytes, DataFormat.Binary));
        Assert.AreEqual(flat, SerializationUtility.DeserializeValue<Vector2Int>(SerializationUtility.SerializeValue(flat, DataFormat.Binary), DataFormat.Binary));
    }

    [Test]
    public void UniRxSamples_RunAgainstAServerOnThisMachine()
    {
        // Sample04 never unsubscribes from the log: its handlers are taken off afterwards.
        var handlers = typeof(Application).GetField("logMessageReceived", BindingFlags.NonPublic | BindingFlags.Static);
        // The delegate list is saved by reflection. Writing it back in finally drops every handler
        // added since then, this test's own included.
        var before = handlers.GetValue(null);
        var logs = new List<string>();
        Application.logMessageReceived += (message, stack, type) => logs.Add(message);
        try
        {
            // The path /404 answers 404 "gone". Every other path answers with itself followed by
            // 120 dots, so a root page logs as a string starting with "/.".
            using var web = new LocalWeb(path => path == "/404" ? (404, LocalWeb.Text("gone")) : (200, LocalWeb.Text(path + new string('.', 120))));
            var samples = new GameObject("Samples");
            samples.AddComponent<Sample04_ConvertFromUnityCallback>();
            samples.AddComponent<Sample01_ObservableWWW>();
            samples.AddComponent<Sample02_ObservableTriggers>();
            var sample06 = samples.AddComponent<Sample06_ConvertToCoroutine>();
            sample06.StartCoroutine((IEnumerator)typeof(Sample06_ConvertToCoroutine)
                .GetMethod("TestNewCustomYieldInstruction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sample06, null));
            string page = null;
            // Sample05's page is caught by this subscription and starts with its own request path.
            Sample05_ConvertFromCoroutine.GetWWW("http://example.com/five").Subscribe(text => page = text);
            Debug.LogWarning("warned");

            // The pages of Sample01 (one, then three at once) and of Sample06's awaiter.
            Assert.IsTrue(RunUntilReal(() => logs.Count(l => l.StartsWith("/.")) == 5 && logs.Contains("NotFound") && page != null));
            Host.RunSeconds(4.5f);
            StringAssert.StartsWith("/five.", page);
            // The warning logged above must reach Sample04's callback exactly once.
            Assert.AreEqual(1, logs.Count(l => l.EndsWith("+LogCallback")), "Sample04 relays the warning once");
            CollectionAssert.IsSubsetOf(new[] { "404 Not Found", "cube", "destroy", "10", "100" }, logs);
        }
        finally
        {
            handlers.SetValue(null, before);
        }
    }

    [Test]
    public void FacebookExamplesAndVoxelBustersDemos_RunOnTheirStandIns()
    {
        FB.Init();
        var examples = new GameObject("Examples");
        // Both example types are found by their assembly-qualified names and cast to MenuBase,
        // whose Press, Type and Status members drive them.
        var appLinks = (MenuBase)examples.AddComponent(Type.GetType("Facebook.Unity.Example.AppLinks, Game"));
        var pay = (MenuBase)examples.AddComponent(Type.GetType("Facebook.Unity.Example.Pay, Game"));
        examples.AddComponent<AddressBookDemo>();
        examples.AddComponent<BillingDemo>();
        Host.RunFrames(2);

        appLinks.Press("Fetch Deferred App Link");
        Assert.AreEqual(("Success", "{\"url\":\"\"}"), (appLinks.Status, appLinks.LastResponse));
        pay.Type("Product: ", "coins.html");
        pay.Press("Call Pay");
        // Pay records the typed product with quantity 1, and the dialog then ends as Cancelled.
        Assert.AreEqual("coins.html x1 (purchaseitem)", FB.Canvas.Payments.Last());
        Assert.AreEqual("Cancelled", pay.Status);
    }
}

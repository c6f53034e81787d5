/*
 * Runs the cross-promotion scripts end to end. A static constructor writes a small catalogue and a
 * three-byte icon to a temp folder, starts the PromoServer once on a free loopback port and sends
 * all HTTP through it with http_proxy. Before each test, the instance constructor resets the
 * static scene, the recorded Application calls, the stored preferences and the script statics,
 * then points console output at log. Tests build the scene with Example.BuildScene and act through
 * Example.Run, so taps take the same raycast and player-loop path as typed commands. Parallel runs
 * are turned off for the assembly because all of this state is static and process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
    /// <summary>
    /// Receives all console output of the current test, including the request paths the promo
    /// server prints from its own threads, because Console.SetOut is process-wide.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    static Jobs()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // Two markets with two categories each, so every market and category filter leaves a
        // different set; each icon URL points at promo.example, which is reached only through the
        // proxy set below.
        File.WriteAllText(Path.Combine(folder, "apps.txt"),
            "android|Games|market://a.game|http://promo.example/icon.png|Android Game|Jump\n" +
            "amazon|Games|amzn://z.game|http://promo.example/icon.png|Amazon Game|Run\n" +
            "android|Face|market://a.face|http://promo.example/icon.png|Android Face|Smile\n" +
            "amazon|Face|amzn://z.face|http://promo.example/icon.png|Amazon Face|Wink\n");
        File.WriteAllBytes(Path.Combine(folder, "icon.png"), new byte[] { 1, 2, 3 });
        // Port 0 lets the system pick a free port, and Start returns the one it bound.
        int port = PromoServer.Start(0, Path.Combine(folder, "apps.txt"));
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    public Jobs()
    {
        Console.SetOut(log);
        // Drops the last test's objects so they no longer receive frames, catch raycasts or match
        // Find.
        GameObject.objects.Clear();
        Application.calls.Clear();
        PlayerPrefs.DeleteAll();
        CrossPromoTouchControl.CatName = null;
        CrossPromoTouchControl.bChanged = false;
        Fire.TouchedGun = false;
    }

    static void Start(string platform)
    {
        if (platform != null)
            PlayerPrefs.SetString("Platform", platform);
        Example.BuildScene();
    }

    /// <summary>
    /// Turns the object's world position into screen pixels and sends a click or touch there;
    /// Amazon at world (1.2,0) becomes click 520 300.
    /// </summary>
    static void Tap(string name, string how = "click")
    {
        Vector3 at = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
        Example.Run($"{how} {at.x} {at.y}");
    }

    static string Text(GameObject obj) => ((TextMesh)obj.GetComponent(typeof(TextMesh))).text;

    static string Header => Text(GameObject.Find("_FEATUREDTEXT"));

    /// <summary>
    /// Alive objects with exactly this name, in creation order, so the bar titles can be compared
    /// as an ordered list.
    /// </summary>
    static string[] Texts(string name) => GameObject.objects.Where(o => o && o.name == name).Select(Text).ToArray();

    [Fact]
    public void EncryptStringMovesEachCharacterUpByItsPositionPlusOne()
    {
        // a moves up 1 to b, b up 2 to d, and c up 3 to f.
        Assert.Equal("bdf", new CrossPromoGetInfo().encryptString("abc"));
    }

    [Fact]
    public void StoredPlatformLoadsItsFeaturedListAtStart()
    {
        Start("amazon");
        // The log is unescaped first because the server prints the query still URL-escaped.
        Assert.Contains("market=amazon&kDisplayName=&KBundleID=&kBundleName=&kDesiredCategory=All&identifier=" + new CrossPromoGetInfo().getUNIQUEID(), Uri.UnescapeDataString(log.ToString()));
        // The implicit bool is false for an object that is missing or dead.
        Assert.False(GameObject.Find("AskPlatform"));
        Assert.Equal("Amazon Featured Apps", Header);
        Assert.Equal(new[] { "Amazon Game", "Amazon Face" }, Texts("Title"));
        Assert.Equal(new[] { "Run", "Wink" }, Texts("Description"));
        Assert.Equal("amzn://z.game", ((CrossPromoTouchControl)GameObject.Find("AppBar").GetComponent(typeof(CrossPromoTouchControl))).theURL);
        Assert.Equal(3, ((Texture2D)((Renderer)GameObject.Find("Image").GetComponent(typeof(Renderer))).material.mainTexture).bytes.Length);
    }

    [Fact]
    public void FirstStartAsksForThePlatformThenLoadsThatMarket()
    {
        Start(null);
        Assert.True(GameObject.Find("AskPlatform"));
        Assert.Empty(Texts("Title"));
        Tap("Amazon");
        Assert.Equal("amazon", PlayerPrefs.GetString("Platform"));
        Assert.Equal("Amazon Featured Apps", Header);
        Assert.False(GameObject.Find("AskPlatform"));
        Assert.Equal(new[] { "Amazon Game", "Amazon Face" }, Texts("Title"));
    }

    [Fact]
    public void CategoryButtonLoadsThatCategoryInPlaceOfTheOldBars()
    {
        Start("android");
        Tap("Face");
        Assert.Equal(new[] { "Android Face" }, Texts("Title"));
    }

    [Fact]
    public void ResetPPFlipsThePlatformAndReloadsAll()
    {
        Start("android");
        Tap("Games");
        Tap("ResetPP", "touch");
        Tap("ResetPP");
        Assert.Equal("amazon", PlayerPrefs.GetString("Platform"));
        Assert.Equal("Amazon Featured Apps", Header);
        Assert.Equal(new[] { "Amazon Game", "Amazon Face" }, Texts("Title"));
        // Lets about fifty frames pass before the second ResetPP tap.
        Example.Run("wait 1");
        Tap("ResetPP");
        Assert.Equal("android", PlayerPrefs.GetString("Platform"));
        Assert.Equal("Android Featured Apps", Header);
        Assert.Equal(new[] { "Android Game", "Android Face" }, Texts("Title"));
    }

    [Fact]
    public void AppBarOpensItsStoreUrlAndAButtonWithoutOneOpensNone()
    {
        Start("android");
        Tap("Face");
        Assert.Empty(Application.calls);
        Tap("AppBar");
        Assert.Equal(new[] { "OpenURL market://a.face" }, Application.calls);
    }

    [Fact]
    public void DismissBarSlidesDownOnceAfterFourSecondsAndDismissesTheScreen()
    {
        Start("android");
        Transform dismiss = GameObject.Find("_DISMISS").transform;
        float y = dismiss.position.y;
        Example.Run("wait 3.5");
        Assert.Equal(y, dismiss.position.y);
        Example.Run("wait 2");
        // Compared to three decimals because the position is a sum of floats.
        Assert.Equal(y - 0.575f, dismiss.position.y, 3);
        Example.Run("wait 5");
        Assert.Equal(y - 0.575f, dismiss.position.y, 3);
        Tap("_DISMISS");
        Assert.Equal(0, CrossPromoGetInfo.AllPrefabs.length);
        // No object is left alive after LoadLevel.
        Assert.DoesNotContain(GameObject.objects, o => o);
        Assert.Equal(new[] { "LoadLevel 1" }, Application.calls);
    }

    [Fact]
    public void EscapeQuits()
    {
        Start(null);
        Example.Run("key Escape");
        Assert.Equal(new[] { "Quit" }, Application.calls);
    }

    [Fact]
    public void TouchOnTheFireButtonSetsTouchedGunAndAMissDoesNot()
    {
        Start(null);
        // Pixel (10,10) is world (-3.9,-2.9), which lies outside every collider.
        Example.Run("touch 10 10");
        Assert.False(Fire.TouchedGun);
        Tap("FireButton", "touch");
        Assert.True(Fire.TouchedGun);
    }

    [Fact]
    public void DragMovesTheObjectWithTheMouse()
    {
        Start(null);
        Transform dragged = GameObject.Find("Draggable").transform;
        Vector3 from = dragged.position, at = Camera.main.WorldToScreenPoint(from);
        // Grabs 10 px right of the centre and releases 50 px further right and 30 px lower; at 100
        // px a unit, that is 0.5 and -0.3 world units.
        Example.Run($"drag {at.x + 10} {at.y} {at.x + 60} {at.y - 30}");
        Assert.Equal(from.x + 0.5f, dragged.position.x, 3);
        Assert.Equal(from.y - 0.3f, dragged.position.y, 3);
    }

    [Fact]
    public void SecondTapOfACategoryWithinFiftyFramesIsIgnored()
    {
        Start("android");
        Tap("Games");
        // Whether the first bar is the same reference shows whether the bars were rebuilt.
        object bar = CrossPromoGetInfo.AllPrefabs[0];
        Tap("Games");
        Assert.Same(bar, CrossPromoGetInfo.AllPrefabs[0]);
        Example.Run("wait 1");
        Tap("Games");
        Assert.NotSame(bar, CrossPromoGetInfo.AllPrefabs[0]);
    }

    [Fact]
    public void CategoryAndAppBarAnswerTouchesToo()
    {
        Start("android");
        Tap("Face", "touch");
        Assert.Equal(new[] { "Android Face" }, Texts("Title"));
        Tap("AppBar", "touch");
        Assert.Equal(new[] { "OpenURL market://a.face" }, Application.calls);
    }

    [Fact]
    public void UnreachablePromoServerLeavesNoBarsAndTheButtonsAnswering()
    {
        IWebProxy proxy = HttpClient.DefaultProxy;
        // Binds a listener and then stops it to get a loopback port that nothing listens on, so
        // every download through the proxy fails.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
        closed.Stop();
        try
        {
            Start("android");
            Assert.Empty(Texts("Title"));
            Assert.DoesNotContain("Exception", log.ToString());
            Tap("ResetPP");
            Assert.Equal("Amazon Featured Apps", Header);
        }
        finally
        {
            // DefaultProxy is process-wide, so it is restored even when an assertion fails.
            HttpClient.DefaultProxy = proxy;
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time: the game's singletons and the host's loop are static.
public class GameTests
{
    // The ad server's requests go to this machine, where only the test's own stand-in server listens.
    static GameTests() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:8085");

    static Scene Fresh()
    {
        // Without this, a best score saved by an earlier test would carry over. Scene.Load drops
        // the cached values, so the file is read again.
        File.Delete(PlayerPrefs.file);
        return Scene.Load();
    }

    static Scene Started()
    {
        var scene = Fresh();
        // One released frame comes first so Start runs and the tap counts as a new press.
        // GetMouseButtonDown needs the button to be up the frame before.
        scene.Run(1);
        scene.Run(1, true);
        return scene;
    }

    // A fast landing against a backward slope, 0.1 s of real time after leaving the ground.
    static void Die(Scene scene, bool wait = true)
    {
        scene.TakeOff(new Vector2(15, 5));
        // Five frames are 0.1 s of host time. The hard-landing test shows that the real-time wait
        // is also needed for the run to end.
        scene.Run(5);
        if (wait) Thread.Sleep(110);
        scene.Land(new Vector2(-0.6f, 0.8f));
    }

    static Scene WithBannerInView()
    {
        var scene = Fresh();
        scene.Run(1);
        // Shows a banner straight from a 4 × 1 texture, so no ad server is needed.
        scene.ads.ShowAd(new Texture2D { width = 4, height = 1 }, "https://example.com/ad");
        return scene;
    }

    [Fact]
    public void TapStartsTheRunButNotWhileTheBannerIsInView()
    {
        var scene = WithBannerInView();
        scene.Run(1, true);
        scene.Run(1);
        Assert.False(scene.controller._isGameStarted);

        scene.ads.CloseAd();
        scene.Run(1, true);
        Assert.True(scene.controller._isGameStarted);
        Assert.Equal("0", scene.ui.scoreText.text);
        Assert.True(scene.ui.ingamePanel.activeSelf);
        Assert.False(Host.quit);
    }

    [Fact]
    public void HoldingPushesOnTheGroundAndPullsDownInTheAir()
    {
        var scene = WithBannerInView();
        scene.Run(10, true);
        Assert.Equal(0, scene.body.velocity.x);

        scene.ads.CloseAd();
        scene.Run(1);
        scene.Run(10, true);
        var velocity = scene.body.velocity;
        Assert.True(velocity.x > 0 && scene.player.transform.position.x > 0);
        scene.Run(5);
        Assert.Equal(velocity.x, scene.body.velocity.x);

        scene.TakeOff(new Vector2(10, 10));
        scene.Run(5, true);
        Assert.Equal(10, scene.body.velocity.x);
        // Gravity alone would leave 10 − 5 × 20 × 0.02 = 8. A value below 7 means holding pulled
        // down by more than 1 on top of that.
        Assert.True(scene.body.velocity.y < 10 - 5 * Scene.Gravity * Time.deltaTime - 1);

        Die(scene);
        scene.Run(10, true);
        Assert.Equal(0, scene.body.velocity.magnitude);
    }

    [Fact]
    public void FlyingOverTheLineScoresOnceAndKeepsTheBestScore()
    {
        var scene = Started();
        scene.TakeOff(new Vector2(5, 30));
        // 75 frames, or 1.5 s, take the rise of 30 to its top, past the score line.
        scene.Run(75);
        Assert.Equal("1", scene.ui.scoreText.text);
        scene.Run(75);
        scene.Land(new Vector2(1, 1));
        scene.Jump(new Vector2(5, 30), new Vector2(1, 1));
        Assert.Equal("2", scene.ui.scoreText.text);
        Assert.Equal("2", scene.ui.bestScoreText.text);

        // Loading without Fresh keeps the file, so the best score of 2 comes back in the new run.
        scene = Scene.Load();
        scene.Run(1);
        Assert.Equal("2", scene.ui.bestScoreText.text);
        scene.Run(1, true);
        scene.Jump(new Vector2(5, 30), new Vector2(1, 1));
        Assert.Equal("1", scene.ui.scoreText.text);
        Assert.Equal("2", scene.ui.bestScoreText.text);
        Assert.Equal(2, Items.bestScore);
    }

    [Fact]
    public void PerfectLandingsAddTheMultipliersInOrder()
    {
        var scene = Started();
        int Bonus(Vector2? normal = null)
        {
            var before = scene.controller.score;
            scene.Jump(new Vector2(10, 30), normal);
            scene.Run(20);
            // Subtracts the 1 that crossing the score line adds, which leaves the landing's bonus.
            // Run(20) gives the landing time to be validated.
            return scene.controller.score - before - 1;
        }
        // The multipliers 2, 3 and 5 pay in turn, and after that the last one repeats.
        foreach (var multiplier in new[] { 2, 3, 5, 5 })
        {
            Assert.Equal(multiplier, Bonus());
            Assert.Equal("+" + multiplier, scene.ui.perfectScoreText.text);
            Assert.Contains(scene.ui.perfectCommentText.text, new[] { "Smooth!!", "Perfect!!", "Amazing!!", "Good!", "Yess!!" });
            Assert.True(scene.ui.perfectCommentText.gameObject.activeSelf && scene.ui.perfectScoreText.gameObject.activeSelf);
        }
        Assert.True(scene.perfect.IsMaxPerfect());
        scene.Run(70);
        Assert.False(scene.ui.perfectCommentText.gameObject.activeSelf || scene.ui.perfectScoreText.gameObject.activeSelf);

        scene.Jump(new Vector2(10, 30));
        // A low hop landed on a (1, 1) slope ends the streak, so the next perfect landing pays 2
        // again.
        scene.TakeOff(new Vector2(10, 2));
        scene.Run(20);
        scene.Land(new Vector2(1, 1));
        Assert.False(scene.perfect.IsMaxPerfect());
        Assert.Equal(2, Bonus());
        // Along a (1, 3) normal, the ground dips about 18° below horizontal. A fall back from a
        // rise of 30 at a speed of 10 comes in near 72°, far past the 15° set for perfect. So
        // there is no bonus, and the streak starts over.
        Assert.Equal(0, Bonus(new Vector2(1, 3)));
        Assert.Equal(2, Bonus());
    }

    [Fact]
    public void HardLandingAgainstASlopeEndsTheRun()
    {
        var scene = Started();
        scene.Jump(new Vector2(15, 10), new Vector2(1, 1));
        // A slow landing at a speed of about 2, against the 12 set as _deathMinMagnitude, survives
        // even after the wait. The fast landing right after survives because it has no wait.
        scene.TakeOff(new Vector2(2, 2));
        scene.Run(5);
        Thread.Sleep(110);
        scene.Land(new Vector2(-0.6f, 0.8f));
        Die(scene, wait: false);
        Assert.True(scene.controller._isAlive);
        Assert.False(scene.ui.endGamePanel.activeSelf);

        Die(scene);
        Assert.False(scene.controller._isAlive);
        Assert.True(scene.ui.endGamePanel.activeSelf);
        Assert.Equal(0, scene.body.velocity.magnitude);
    }

    [Fact]
    public void SecondChanceOnceAfterTheRewardedVideo()
    {
        var scene = Started();
        var shown = adController.current.interstitialsShown;
        Die(scene);
        Assert.True(scene.ui.videoButton.activeSelf);
        scene.Run(125);
        // 125 frames, or 2.5 s, leave the timer near half, so the countdown runs for about 5 s.
        Assert.InRange(scene.ui.timerImage.fillAmount, 0.4f, 0.6f);
        scene.Run(130);
        Assert.False(scene.ui.videoButton.activeSelf);
        Assert.Equal(shown + 1, adController.current.interstitialsShown);

        scene.continueButton.onClick.Invoke();
        Die(scene);
        scene.videoButton.onClick.Invoke();
        Assert.False(scene.ui.endGamePanel.activeSelf);
        Assert.True(scene.controller._isAlive);
        scene.Run(300);
        // The second interstitial came with the continue tap, as the next test shows. 6 s of the
        // revived run add none.
        Assert.Equal(shown + 2, adController.current.interstitialsShown);

        // The second chance is used up, so a new death offers no video.
        Die(scene);
        Assert.True(scene.ui.endGamePanel.activeSelf);
        Assert.False(scene.ui.videoButton.activeSelf);
    }

    [Fact]
    public void TapToContinueStartsAgainFromTheStart()
    {
        var scene = Started();
        scene.Jump(new Vector2(10, 30), new Vector2(1, 1));
        Die(scene);
        var (laid, shown) = (scene.terrain.timesLaid, adController.current.interstitialsShown);
        scene.continueButton.onClick.Invoke();
        Assert.Equal(scene.controller.resetPosition, scene.player.transform.position);
        Assert.Equal("0", scene.ui.scoreText.text);
        Assert.Equal(laid + 1, scene.terrain.timesLaid);
        Assert.Equal(shown + 1, adController.current.interstitialsShown);
        Assert.False(scene.ui.endGamePanel.activeSelf);
        scene.Run(10, true);
        Assert.True(scene.body.velocity.x > 0);
    }

    [Fact]
    public void CameraFollowsAndZoomsOutHigh()
    {
        var scene = Started();
        scene.Run(20, true);
        var camera = scene.camera.transform;
        Assert.Equal(scene.player.transform.position.x, camera.position.x, 3);
        // At y 25 the zoom is (25 − 15) × 0.5 = 5. At y 5, which is below 15, there is no zoom. At
        // y 200 the test expects the zoom to be held at 27.
        foreach (var (y, zoom) in new[] { (25f, 5f), (200f, 27f), (5f, 0f) })
        {
            scene.player.transform.position = new Vector3(scene.player.transform.position.x, y);
            scene.Run(1);
            Assert.Equal(10 + zoom, scene.camera.orthographicSize, 3);
            Assert.Equal(scene.player.transform.position.x + zoom, camera.position.x, 3);
            // The camera's x leads the player by the zoom, and its y rises by 0.3 of it, the
            // _dezoomPositionCompensationFactor.
            Assert.Equal(8 + zoom * 0.3f, camera.position.y, 3);
        }
    }

    [Fact]
    public void AnotherAppIdentifierDestroysTheScriptsAndQuits()
    {
        // An empty identifier also differs from Application.identifier, so it quits too.
        foreach (var identifier in new[] { "com.example.other", "" })
        {
            var scene = Scene.Load(identifier);
            scene.Run(1);
            Assert.True(Host.quit);
            Assert.True(scene.scripts.destroyed);
            scene.Run(1, true);
            Assert.False(scene.controller._isGameStarted);
        }
    }

    [Fact]
    public void PromotionBannerFromTheAdServer()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        foreach (var image in new[] { "banner.png", "icon.png" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, "www", image), Path.Combine(folder, image));
        // Serves the temp folder on port 8085, where the static proxy sends every request.
        var server = Process.Start(new ProcessStartInfo("dotnet", $"AdServer.dll 8085 {folder}")
            { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
        try
        {
            // Reading the startup line waits until the listener has started.
            Assert.StartsWith("ad server", server.StandardOutput.ReadLine());
            AdvertisementManager Load(string json)
            {
                File.WriteAllText(Path.Combine(folder, "ad.json"), json);
                var scene = Fresh();
                scene.Run(5);
                return scene.ads;
            }
            // The published argument fills yayinDurum. The icon is always icon.png.
            string Ad(string published, string banner) =>
                $$"""{"id": 3, "url": "https://example.com/game", "banner": "{{banner}}", "yayinDurum": "{{published}}", "icon": "icon.png", "yazi": "Hills"}""";

            var ads = Load(Ad("true", "banner.png"));
            Assert.True(ads.parent.activeSelf && ads.inView);
            Assert.Equal(new Vector2(1920, 480), ads.image.GetComponent<RectTransform>().sizeDelta);
            Assert.True(ads.miniIcon.gameObject.activeSelf && ads.miniIcon.transform.parent.parent.gameObject.activeSelf);
            Assert.Equal("Play Hills", ads.iconText.text);
            ads.image.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("https://example.com/game", Application.openedURL);
            Assert.False(ads.parent.activeSelf || ads.inView);
            Assert.Equal(new Vector2(1080, 1080), Load(Ad("true", "icon.png")).image.GetComponent<RectTransform>().sizeDelta);

            ads = Load(Ad("false", "banner.png"));
            // An ad that is not published still counts as shown, but nothing appears.
            Assert.True(ads.isShown);
            Assert.False(ads.parent.activeSelf || ads.miniIcon.gameObject.activeSelf);
            // With cut-off JSON, nothing is shown and no exception escapes the scene.
            ads = Load("{ \"id\": 3, \"url\": ");
            Assert.False(ads.isShown || ads.parent.activeSelf || ads.miniIcon.gameObject.activeSelf);
        }
        finally
        {
            // Killed in finally, so the port is free for the next run even when an assertion
            // fails.
            server.Kill();
        }
    }
}

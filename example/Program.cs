// The host's part: loads the scene and plays one short run as a user and the physics engine would, printing
// what the game logs and shows.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// Builds the scene and calls Awake on every script. The player starts touching the ground.
var scene = Scene.Load();
void Show(string what)
{
    var ui = scene.ui;
    Console.WriteLine($"== {what}: started {scene.controller._isGameStarted}, alive {scene.controller._isAlive}, score {ui.scoreText.text}, best {ui.bestScoreText.text}, "
        + $"player {scene.player.transform.position}, camera {scene.camera.transform.position} size {scene.camera.orthographicSize}");
    Console.WriteLine($"   up: banner {scene.ads.parent.activeSelf}, mini icon {scene.ads.miniIcon.gameObject.activeSelf}, in-game panel {ui.ingamePanel.activeSelf}, "
        + $"end panel {ui.endGamePanel.activeSelf}, video button {ui.videoButton.activeSelf} ({ui.timerImage.fillAmount:0.00}), "
        + $"perfect {(ui.perfectScoreText.gameObject.activeSelf ? ui.perfectCommentText.text + " " + ui.perfectScoreText.text : "-")}");
}

// Five frames of 0.02 s let every script's Start run and its coroutines take their first steps.
scene.Run(5);
// Application.Quit only sets this flag, so the run has to stop here itself.
if (Host.quit) return;
Show("loaded");
if (scene.ads.inView)
{
    Console.WriteLine($"banner size {scene.ads.image.GetComponent<RectTransform>().sizeDelta}, icon text \"{scene.ads.iconText.text}\"");
    // A press for one frame, then a release, makes the later tap a new press. GetMouseButtonDown
    // needs the button to be up in the frame before.
    scene.Run(1, true);
    scene.Run(1);
    Show("tap while the banner is in view");
    scene.ads.image.GetComponent<Button>().onClick.Invoke();
    Show("banner tapped");
}
scene.Run(1, true);
Show("tap");
scene.Run(30, true);
Show($"held 0.6 s on the ground, velocity {scene.body.velocity}");
scene.TakeOff(new Vector2(12, 30));
// With gravity at 20, an upward speed of 30 is used up after 1.5 s, which is 75 frames of 0.02 s.
// This is the top of the jump.
scene.Run(75);
Show("at the top of the jump, over the score line");
scene.Run(75);
// The normal (-vy, vx) is square to the velocity, so Land keeps all of the speed. Here vy is
// negative, so x > 0, a downhill slope.
scene.Land(new Vector2(-scene.body.velocity.y, scene.body.velocity.x));
Show("landed smoothly on a downhill slope");
scene.Run(20);
Show("landing validated");
scene.TakeOff(new Vector2(15, 5));
scene.Run(5, true);
// This is real time, not host frames. Die in the tests needs this wait before a hard landing ends
// the run.
Thread.Sleep(150);
scene.Land(new Vector2(-0.6f, 0.8f));
Show("hard landing on a backward slope");
scene.Run(100);
Show("2 s later");
scene.Run(160);
Show("countdown over");
scene.continueButton.onClick.Invoke();
Show("tap to continue");
Console.WriteLine($"terrain laid {scene.terrain.timesLaid} time(s), interstitials shown {adController.current.interstitialsShown}");

// One test a job of shared/jobs.md, played through the example's scene and commands, then the rules the jobs rest on.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is static: one test at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
    /// <summary>
    /// xUnit creates a new Jobs instance for every test, so this field gives each test its own
    /// Scene.
    /// </summary>
    readonly Scene scene = new();

    /// <summary>
    /// Sends each command to the scene in order and fails the test at the first reply starting with
    /// "?", with that reply as the message; it returns the last reply, or "" when no lines are
    /// given.
    /// </summary>
    string Run(params string[] lines)
    {
        string view = "";
        foreach (var line in lines)
            Assert.False((view = scene.Run(line)).StartsWith("?"), view);
        return view;
    }

    /// <summary>
    /// Looks up the live Character with that PlayerIndex; List.Find gives null when none matches,
    /// which the Assert.Null checks rely on.
    /// </summary>
    static Character P(int index) => Scene.Live<Character>().Find(c => c.PlayerIndex == index);
    /// <summary>
    /// Treats two vectors as equal when they are less than 0.01 apart; on failure the message
    /// prints both with one decimal.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, $"{expected} != {actual}");

    [Fact]
    public void JoinAndLeave()
    {
        // A single join press puts player 2 into the first slot, in red, at (3, 1, 3), and shows
        // the first HUD with its gauge at 38.
        string view = Run("press ButtonA_P2");
        Assert.Equal(Scene.Red, scene.Slots[0].color);
        Assert.Equal("P2", P(2).GetComponentsInChildren<Text>()[0].text);
        Assert.Equal(Scene.Red, P(2).GetComponent<MeshRenderer>().material.color);
        Assert.Equal(new Vector3(3, 1, 3), P(2).transform.position);
        Assert.True(scene.Huds[0].gameObject.activeSelf);
        Assert.Equal(38, Scene.Gauge(scene.Huds[0]));
        Assert.Contains("UI_Button click", view);

        // The same press again makes the player leave: the slot turns grey again and the HUD is
        // hidden.
        Run("press ButtonA_P2");
        Assert.Equal(Scene.Grey, scene.Slots[0].color);
        Assert.Null(P(2));
        Assert.False(scene.Huds[0].gameObject.activeSelf);
    }

    [Fact]
    public void JoinRules()
    {
        // The ready press in between keeps the second join press from removing player 1.
        Run("press ButtonA_P1", "press ButtonB_P1", "press ButtonA_P1");
        Assert.NotNull(P(1));
        // Once both players are ready the game runs, and a join press from a third player then
        // spawns no character.
        Run("press ButtonA_P2", "press ButtonB_P2", "press ButtonA_P3");
        Assert.True(GameManager.Instance.IsRunning);
        Assert.Null(P(3));
    }

    [Fact]
    public void ReadyAndLaunch()
    {
        Run("press ButtonA_P1", "press ButtonA_P2", "press ButtonB_P1", "press ButtonB_P2");
        Assert.Equal(Scene.White, scene.Borders[1].color);
        Assert.True(GameManager.Instance.IsRunning);
        Assert.False(scene.Lobby.activeSelf);
    }

    [Fact]
    public void ReadyRules()
    {
        // A ready press from a player who has not joined gives no click and leaves every border
        // black.
        Assert.DoesNotContain("click", Run("press ButtonB_P3"));
        Assert.All(scene.Borders, border => Assert.Equal(Scene.Black, border.color));
        // With only one of two players ready, that player's border turns white but the game does
        // not start.
        Run("press ButtonA_P1", "press ButtonA_P2", "press ButtonB_P1");
        Assert.Equal(Scene.White, scene.Borders[0].color);
        Assert.False(GameManager.Instance.IsRunning);
        // A second ready press clears the ready state.
        Run("press ButtonB_P1");
        Assert.Equal(Scene.Black, scene.Borders[0].color);
    }

    [Fact]
    public void Move()
    {
        // The axes keep their values across frames, so the stick stays held for the whole wait.
        Run("press ButtonA_P1", "axis Horizontal1 1", "axis Vertical1 -1", "wait 0.2");
        var body = P(1).GetComponent<Rigidbody>();
        Assert.True(body.velocity.x > 1 && body.velocity.z < -1);
        Assert.True(P(1).transform.position.x > -3);
    }

    [Fact]
    public void SpeedCap()
    {
        // After two seconds of pushing left, the x velocity must lie between -5.21 and -5, so the
        // speed has stopped growing near 5.
        Run("press ButtonA_P1", "axis Horizontal1 -1", "wait 2");
        Assert.InRange(P(1).GetComponent<Rigidbody>().velocity.x, -5.21f, -5f);
    }

    [Fact]
    public void Aim()
    {
        // The expected yaws equal minus atan2(h, v) in degrees, wrapped into 0 to 360: (1, 0)
        // gives 270, (1, 1) gives 315 and (0, 1) gives 0.
        Run("press ButtonA_P1", "axis CrosshairHorizontal1 1");
        var pivot = P(1).transform.FindChild("WeaponPivot");
        Assert.Equal(270, pivot.eulerAngles.y, 2);
        Run("axis CrosshairVertical1 1");
        Assert.Equal(315, pivot.eulerAngles.y, 2);
        Run("axis CrosshairHorizontal1 0");
        Assert.Equal(0, pivot.eulerAngles.y, 2);
        // With both crosshair axes at zero, the pivot has to stay at 0.
        Run("axis CrosshairVertical1 0");
        Assert.Equal(0, pivot.eulerAngles.y, 2);
    }

    [Fact]
    public void Shoot()
    {
        Run("press ButtonA_P1", "axis CrosshairHorizontal1 1", "axis CrosshairVertical1 1", "press Fire1_P1");
        var bullet = Scene.Live<BulletScript>().Single().GetComponent<Rigidbody>();
        var pivot = P(1).transform.FindChild("WeaponPivot");
        // The bullet leaves the weapon's position at 20 along the pivot's forward.
        Near(pivot.forward * 20, bullet.velocity);
        Near(pivot.FindChild("Weapon").position, bullet.transform.position);
        Assert.Equal(0.5f, bullet.mass);
        // One shot takes the gauge from 38, its value on joining, down to 28.5.
        Assert.Equal(28.5f, Scene.Gauge(scene.Huds[0]), 3);
        // No bullet outlives 2.1 seconds.
        Run("wait 2.1");
        Assert.Empty(Scene.Live<BulletScript>());
    }

    [Fact]
    public void EnergyAndHud()
    {
        Run("press ButtonA_P1");
        Assert.Equal(38, Scene.Gauge(scene.Huds[0]));
        Run("wait 1.1");
        // After 1.1 s the gauge has refilled from 38 to 57, while the HUD's label, which GetHit
        // shows at 50%, still reads 0%.
        Assert.Equal(57, Scene.Gauge(scene.Huds[0]), 3);
        Assert.Equal("0%", scene.Huds[0].GetComponentsInChildren<Text>()[0].text);
    }

    [Fact]
    public void EnergyRules()
    {
        // The third Fire1 press spawns no bullet, yet the Fire2 press after it still fires and
        // leaves the gauge at 0.
        Run("press ButtonA_P1", "press Fire1_P1", "press Fire1_P1", "press Fire1_P1");
        Assert.Equal(2, Scene.Live<BulletScript>().Count);
        Run("press Fire2_P1");
        Assert.Equal(3, Scene.Live<BulletScript>().Count);
        Assert.Equal(0, Scene.Gauge(scene.Huds[0]));
        Run("wait 30", "press Fire1_P1");
        Assert.Equal(171, Scene.Gauge(scene.Huds[0]), 3);
        // SetEnergy is called directly, with no frame run, and a value of 150 shows as 190.
        scene.Huds[0].SetEnergy(150);
        Assert.Equal(190, Scene.Gauge(scene.Huds[0]));
    }

    [Fact]
    public void GetHit()
    {
        Run("press ButtonA_P1", "press ButtonA_P2", "press Fire1_P1", "collide bullet P2");
        // The bullet that hit is still alive, only hidden and without collision.
        var bullet = Scene.Live<BulletScript>().Single();
        Assert.False(bullet.GetComponent<MeshRenderer>().enabled || bullet.GetComponent<CapsuleCollider>().enabled);
        Assert.Equal(1 / 1.5f, P(2).GetComponent<Rigidbody>().mass);
        Assert.Equal("50%", scene.Huds[1].GetComponentsInChildren<Text>()[0].text);
    }

    [Fact]
    public void Bumps()
    {
        // The first bump sets a velocity of (0, 0, -7); each later bump adds -5 in z, plus -5 in x
        // for the right-hand one and +5 for the left-hand one, which brings x back to 0.
        Run("press ButtonA_P1", "press ButtonA_P2", "collide P1 Enceintes");
        var body = P(1).GetComponent<Rigidbody>();
        Near(new Vector3(0, 0, -7), body.velocity);
        Assert.Contains("camera shaking", Run("collide P1 EnceintesDroite"));
        Near(new Vector3(-5, 0, -12), body.velocity);
        Run("collide P1 EnceintesGauche");
        Near(new Vector3(0, 0, -17), body.velocity);
        Assert.Contains("camera still", Run("wait 1"));
        // Velocity is reset so the push from the two players colliding can be read on its own: P1
        // goes toward negative x and P2 toward positive x.
        body.velocity = Vector3.zero;
        Run("collide P1 P2");
        Assert.True(body.velocity.x < 0 && P(2).GetComponent<Rigidbody>().velocity.x > 0);
    }

    [Fact]
    public void FallWinAndBackToTheLobby()
    {
        Run("press ButtonA_P1", "press ButtonA_P2", "press ButtonB_P1", "press ButtonB_P2");
        // In a running game, touching Sol removes the player, shows the flames, shakes the camera
        // and starts Freddy with blue images.
        string view = Run("collide P1 Sol");
        Assert.Contains("Flammes isShow", view);
        Assert.Contains("camera shaking", view);
        Assert.Null(P(1));
        Assert.True(scene.Freddy.isPlaying);
        Assert.All(scene.Freddy.GetComponentsInChildren<Image>(), image => Assert.Equal(Scene.Blue, image.color));
        // Four seconds later everything is back to the lobby: grey slots, no characters, the game
        // stopped.
        Run("wait 4");
        Assert.True(scene.Lobby.activeSelf);
        Assert.All(scene.Slots, slot => Assert.Equal(Scene.Grey, slot.color));
        Assert.Empty(Scene.Live<Character>());
        Assert.False(GameManager.Instance.IsRunning || scene.Freddy.isPlaying);
    }

    [Fact]
    public void SecondRound()
    {
        // A fire press after the round has ended spawns nothing.
        Run("press ButtonA_P1", "press ButtonA_P2", "press ButtonB_P1", "press ButtonB_P2", "collide P1 Sol", "press Fire1_P1");
        Assert.Empty(Scene.Live<BulletScript>());
        // P2 joins first this time, so P2's bullet appears at (3, 1, 4), one unit in z from (3, 1,
        // 3), where the first player to join stood in JoinAndLeave.
        Run("wait 4", "press ButtonA_P2", "press ButtonA_P1", "press Fire1_P2");
        Assert.NotNull(P(1));
        Near(new Vector3(3, 1, 4), Scene.Live<BulletScript>().Single().transform.position);
    }

    [Fact]
    public void HudLayout()
    {
        // The scene sets the scale to 0.8, unlike the stub's default of 1.
        Assert.Equal(0.8f, scene.Canvas.scaleFactor);
        var corners = new[] { ("TopLeft", new Vector2(0, 1)), ("TopRight", new Vector2(1, 1)), ("BottomLeft", new Vector2(0, 0)), ("BottomRight", new Vector2(1, 0)) };
        Assert.Equal(corners, scene.Huds.Select(hud => (hud.transform.parent.name, hud.RectTransform.pivot)));
        // Each KeypadEnter release toggles the HUDs between the four corners and the bottom bar.
        Run("keyup KeypadEnter");
        Assert.All(scene.Huds, hud => Assert.Equal("Bottom", hud.transform.parent.name));
        Run("keyup KeypadEnter");
        Assert.Equal(corners.Select(c => c.Item1), scene.Huds.Select(hud => hud.transform.parent.name));
    }

    [Fact]
    public void BackToTheRepopPoint()
    {
        Run("press ButtonA_P1", "press ButtonA_P2", "key space");
        Assert.All(Scene.Live<Character>(), c => Assert.Equal(scene.Repop.transform.position, c.transform.position));
    }

    [Fact]
    public void Sounds()
    {
        // Before any command, exactly one crowd sound has played, along with the first song; the
        // music then switches to song2 after 3.1 s and back to song1 after 2.1 s more.
        Assert.Single(Host.Played, sound => sound.StartsWith("Crowd "));
        Assert.Contains("Music song1", Host.Played);
        Assert.Contains("Music song2", Run("wait 3.1"));
        Assert.Contains("Music song1", Run("wait 2.1"));
    }

    [Fact]
    public void LabelsFaceTheCamera()
    {
        // One fixed step of 0.02 s is enough for the label to turn toward the camera.
        Run("press ButtonA_P1", "wait 0.02");
        var label = P(1).transform.FindChild("Label");
        Near((scene.Camera.position - label.position).normalized, label.forward);
    }

    [Fact]
    public void FireballButton()
    {
        Run("click FireballButton");
        var at = scene.Fireball.transform.position;
        // The fireball must appear at y 10, at a whole-number x from -4 to 3 and a z from 3 to 12.
        Assert.True(at.x >= -4 && at.x <= 3 && at.y == 10 && at.z >= 3 && at.z <= 12 && at.x == MathF.Round(at.x));
        Assert.True(scene.Fireball.isPlaying);
    }

    [Fact]
    public void Singleton()
    {
        var second = new GameObject("Second").AddComponent<GameManager>();
        Host.Frame();
        // Compared with == so that Object's equality, which reports a destroyed object as null, is
        // used instead of a reference check.
        Assert.True(second == null);
        Assert.NotSame(second, GameManager.Instance);
        Host.Clear();
        // After Clear, the manager's Instance must agree with what FindObjectOfType finds.
        Assert.Same(InputManager.Instance, UnityEngine.Object.FindObjectOfType<InputManager>());

        // Read by another script before its own Awake, the scene's manager stays.
        var manager = new GameObject("GameManager");
        // Deactivated first, so that neither script runs Awake as it is added; both wake on
        // SetActive(true).
        manager.SetActive(false);
        manager.AddComponent<ReadsManager>();
        manager.AddComponent<GameManager>();
        manager.SetActive(true);
        Host.Frame();
        Assert.Same(manager.GetComponent<GameManager>(), GameManager.Instance);
        Assert.NotNull(GameManager.Instance.PlayerCharacters);
    }

    class ReadsManager : MonoBehaviour
    {
        /// <summary>
        /// Fails the test if Instance is still null when this Awake runs.
        /// </summary>
        void Awake() => Assert.NotNull(GameManager.Instance);
    }
}

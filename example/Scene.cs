// The host's part, as the Unity editor's scene and player would do it: builds the scene the scripts expect,
// runs a player's typed commands a frame at a time, and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public static readonly Color Red = new(1, 0, 0), Blue = new(0, 0, 1), Green = new(0, 1, 0), Yellow = new(1, 1, 0),
        Grey = new(0.5f, 0.5f, 0.5f), White = new(1, 1, 1), Black = new(0, 0, 0);
    static readonly Dictionary<Color, string> colorNames = new()
    {
        [Red] = "red", [Blue] = "blue", [Green] = "green", [Yellow] = "yellow", [Grey] = "grey", [White] = "white", [Black] = "black"
    };

    // The names each command takes: the buttons, axes and keys the scripts read.
    static readonly Dictionary<string, string> inputNames = new()
    {
        ["press"] = "(Fire1|Fire2|ButtonA|ButtonB)_P[1-4]", ["axis"] = "(Crosshair)?(Horizontal|Vertical)[1-4]",
        ["key"] = "space", ["keyup"] = "KeypadEnter"
    };

    /// <summary>
    /// Top-level objects, made inactive while the scene is built. The constructor activates them
    /// together at its end, so Awake runs only after every serialized field has been set. Prefabs
    /// is left out and stays inactive, so its bullet and character templates never wake, update or
    /// show up in Live.
    /// </summary>
    readonly List<GameObject> roots = new();
    public readonly GameObject Lobby, Repop;
    /// <summary>
    /// Filled in player order, Slot1 and Ready1 first; View pairs a slot with the border at the
    /// same index.
    /// </summary>
    public readonly List<Image> Slots = new(), Borders = new();
    public readonly List<UIPlayer> Huds = new();
    public readonly Canvas Canvas;
    public readonly Animation Freddy;
    public readonly Transform Camera;
    public readonly ParticleSystem Fireball;
    /// <summary>
    /// Where the camera rests; View reports the camera as shaking whenever it is anywhere else.
    /// </summary>
    readonly Vector3 cameraHome = new(0, 10, -10);

    public Scene()
    {
        // Drops any earlier scene, input, played list and game time, so a new Scene starts at time
        // zero with no leftover objects.
        Host.Clear();
        // Shared by the three templates. A renderer gets its own copy the first time its material
        // property is read, so recoloring one object leaves the others white.
        var blank = new Material { color = White };
        AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

        var prefabs = Make("Prefabs");
        var bullet = Make("Bullet", prefabs.transform, typeof(Rigidbody), typeof(MeshRenderer), typeof(CapsuleCollider), typeof(BulletScript));
        var character = Make("Character", prefabs.transform, typeof(Rigidbody), typeof(MeshRenderer), typeof(CapsuleCollider), typeof(Character));
        character.tag = "Player";
        // Two Attack components on one weapon. GetComponents returns them in the order they were
        // added, which the next lines rely on to make the first primary and the second secondary.
        var weapon = Make("Weapon", Make("WeaponPivot", character.transform).transform, typeof(MeshRenderer), typeof(Attack), typeof(Attack));
        weapon.transform.localPosition = new Vector3(0, 0, 1);
        var label = Make("Label", character.transform, typeof(Text), typeof(LookAtScript));
        label.transform.localPosition = new Vector3(0, 2, 0);
        foreach (var go in new[] { bullet, character, weapon })
            go.GetComponent<MeshRenderer>().sharedMaterial = blank;
        var attacks = weapon.GetComponents<Attack>();
        Set(attacks[0], ("_type", Attack.EType.Primary), ("_force", 0.5f), ("_range", 2f), ("_endWidth", 0.1f),
            ("_speed", 20f), ("_energyCost", 10), ("_bullet", bullet));
        Set(attacks[1], ("_type", Attack.EType.Secondary), ("_force", 2f), ("_range", 1f), ("_endWidth", 0.5f),
            ("_speed", 10f), ("_energyCost", 150), ("_bullet", bullet));
        Set(character.GetComponent<Character>(), ("_speed", 5f), ("_maxEnergy", 100f), ("_energyTicTime", 1f),
            ("_energyTicValue", 5), ("_mainAttack", attacks[0]), ("_secondaryAttack", attacks[1]),
            ("_weapon", weapon.transform), ("_label", label.GetComponent<Text>()), ("shakeForce", 0.2f), ("shakeTime", 0.5f));

        // The full type name is needed because Camera inside this class means the Transform field.
        Camera = Make("Main Camera", null, typeof(UnityEngine.Camera)).transform;
        Camera.gameObject.tag = "MainCamera";
        Camera.position = cameraHome;
        Make("InputManager", null, typeof(InputManager));
        var spawns = Make("Spawns");
        // Four corners at height 1, named Spawn1 to Spawn4 in the order listed, so Spawn1 sits at
        // (-3, 1, 3).
        var spawnPoints = new[] { new Vector3(-3, 1, 3), new Vector3(3, 1, 3), new Vector3(-3, 1, -3), new Vector3(3, 1, -3) }
            .Select((at, i) => { var spawn = Make("Spawn" + (i + 1), spawns.transform).transform; spawn.position = at; return spawn; }).ToList();
        // The character list holds the inactive template under Prefabs, not a live character.
        Set(Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>(),
            ("_characters", new List<GameObject> { character }), ("_spawnPoints", spawnPoints));

        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(UIManager));
        Canvas = canvas.GetComponent<Canvas>();
        // The corners keep this order in _angleSlots, so index 0 is TopLeft and index 3 is
        // BottomRight.
        var corners = new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" }.Select(n => Make(n, canvas.transform, typeof(RectTransform)).transform).ToList();
        var bottom = Make("Bottom", canvas.transform, typeof(RectTransform));
        // Each HUD gets an Energy gauge (a 200-wide Background and a Fill whose width Gauge reads
        // back), an Avatar and a Bump text. Huds lists them HUD1 to HUD4, and the same list object
        // is handed to UIManager.
        for (int i = 1; i <= 4; i++)
        {
            var hud = Make("HUD" + i, canvas.transform, typeof(RectTransform), typeof(UIPlayer));
            var energy = Make("Energy", hud.transform, typeof(RectTransform), typeof(HorizontalLayoutGroup), typeof(Jauge));
            energy.GetComponent<HorizontalLayoutGroup>().padding = new RectOffset { left = 5, right = 5 };
            var background = Make("Background", energy.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            background.rectTransform.sizeDelta = new Vector2(200, 20);
            Set(energy.GetComponent<Jauge>(), ("_background", background), ("_jauge", Make("Fill", energy.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>()));
            Huds.Add(Set(hud.GetComponent<UIPlayer>(), ("_avatar", Make("Avatar", hud.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>()),
                ("_energyJauge", energy.GetComponent<Jauge>()), ("_bumpSensitivityText", Make("Bump", hud.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>())));
        }
        // View reads Freddy's color from the first Image under it, which is Head, since Freddy
        // itself has no Image.
        Freddy = Make("Freddy", canvas.transform, typeof(RectTransform), typeof(Animation)).GetComponent<Animation>();
        Make("Head", Freddy.transform, typeof(RectTransform), typeof(Image));
        Make("Body", Freddy.transform, typeof(RectTransform), typeof(Image));
        Set(canvas.GetComponent<UIManager>(), ("_UIPlayers", Huds), ("_angleSlots", corners), ("_downSlotsParent", bottom.transform),
            ("_startingStyle", UIManager.EUIStyle.Angles), ("_UIScale", 0.8f), ("_UICanvas", Canvas), ("_freddy", Freddy));

        Lobby = Make("Lobby", canvas.transform, typeof(RectTransform), typeof(UIMainMenu));
        for (int i = 1; i <= 4; i++)
        {
            Slots.Add(Make("Slot" + i, Lobby.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            Borders.Add(Make("Ready" + i, Lobby.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        }
        // Starting colors before UIMainMenu wakes: grey slots with black borders, the same values
        // passed below as _deactivatedColor and _notReadyColor.
        Slots.ForEach(slot => slot.color = Grey);
        Borders.ForEach(border => border.color = Black);
        Set(Lobby.GetComponent<UIMainMenu>(), ("_buttonA", Make("ButtonA", Lobby.transform, typeof(RectTransform), typeof(Image))),
            ("_buttonB", Make("ButtonB", Lobby.transform, typeof(RectTransform), typeof(Image))), ("_playerSlots", Slots), ("_playerReadyBorder", Borders),
            ("_playerColors", new List<Color> { Red, Blue, Green, Yellow }), ("_deactivatedColor", Grey), ("_readyColor", White), ("_notReadyColor", Black),
            ("_title", Make("Title", Lobby.transform, typeof(RectTransform), typeof(Animation)).GetComponent<Animation>()));

        // Clip lengths are seconds of game time. An AudioSource here counts as playing until that
        // long after its latest start.
        var audio = Make("Audio");
        Make("UI_Button", audio.transform, typeof(AudioSource)).GetComponent<AudioSource>().clip = Clip("click", 0.2f);
        var random = Make("Crowd", audio.transform, typeof(AudioSource), typeof(AudioRandomScript));
        Set(random.GetComponent<AudioRandomScript>(), ("sons", new List<AudioClip> { Clip("cheer", 2), Clip("boo", 2), Clip("laugh", 2) }),
            ("audiosource", random.GetComponent<AudioSource>()));
        var music = Make("Music", audio.transform, typeof(AudioSource), typeof(AudioPlaylistScript));
        Set(music.GetComponent<AudioPlaylistScript>(), ("playlist", new List<AudioClip> { Clip("song1", 3), Clip("song2", 2) }),
            ("audiosource", music.GetComponent<AudioSource>()));

        var decor = Make("Decor");
        Make("Flammes", decor.transform, typeof(Animator));
        // Each decor piece carries a Collider and is tagged with its own name, so collide can
        // reach it by name.
        foreach (var name in new[] { "Sol", "Enceintes", "EnceintesDroite", "EnceintesGauche" })
            Make(name, decor.transform, typeof(Collider)).tag = name;
        Repop = Make("Repop");
        Repop.transform.position = new Vector3(0, 1, 0);
        Fireball = Make("Fireball", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // The button script receives the root-level Fireball, whose position and playing state
        // View prints.
        Set(Make("FireballButton", null, typeof(FireballButtonShuriken)).GetComponent<FireballButtonShuriken>(), ("fireball", Fireball));

        // Activating each root runs Awake through its whole tree, in the order the roots were
        // made.
        roots.ForEach(root => root.SetActive(true));
        // One frame runs Start on every enabled script before the first View, and moves game time
        // to 0.02.
        Host.Frame();
    }

    // Runs one command, then one frame (or, for wait, frames until that much game time has passed), and returns the view.
    public string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.ElementAtOrDefault(0), name = words.ElementAtOrDefault(1);
        // True only when the command has a name pattern and the second word matches it whole. For
        // example, "press Fire1_P2" matches, while "press Fire1_P5" and "press Fire1_P2x" do not.
        bool known = inputNames.TryGetValue(command ?? "", out var pattern) && Regex.IsMatch(name ?? "", $"^({pattern})$");
        float number = 0;
        // The number is the third word for axis ("axis Horizontal1 0.5") and the second for wait
        // ("wait 2"). It stays false when that word is missing or is not a number.
        bool numbered = float.TryParse(words.ElementAtOrDefault(command == "axis" ? 2 : 1), out number);
        switch (command)
        {
            // Buttons and keys added here are seen only during the frame run below, which clears
            // them. An axis keeps its value until the next axis command for it.
            case "press" when known: Host.Buttons.Add(name); break;
            case "key" when known: Host.Keys.Add(name); break;
            case "keyup" when known: Host.KeysUp.Add(name); break;
            case "axis" when known && numbered: Host.Axes[name] = number; break;
            // Both objects need enabled colliders and must differ. Each side gets OnCollisionEnter
            // naming the other, with the contact at the midpoint: P1 at (-3, 1, 3) and P2 at (3,
            // 1, 3) touch at (0, 1, 3).
            case "collide" when Contact(name) is { } a && Contact(words.ElementAtOrDefault(2)) is { } b && a != b:
                var point = (a.transform.position + b.transform.position) / 2;
                a.gameObject.SendMessage("OnCollisionEnter", new Collision(b, point));
                b.gameObject.SendMessage("OnCollisionEnter", new Collision(a, point));
                break;
            case "click" when name != null && GameObject.Find(name) is { } clicked: clicked.SendMessage("OnMouseDown"); break;
            case "wait" when numbered:
                // The end is shaved by 0.001 so float drift in Time.time cannot add a frame. "wait
                // 1" at time 0.02 runs 50 frames, ending near 1.02. A zero or negative wait runs
                // none, and wait skips the single frame below.
                for (float end = Time.time + number - 0.001f; Time.time < end;)
                    Host.Frame();
                return View();
            default:
                // Rejected commands run no frame, so game time does not move.
                return words.Length == 0 ? "? blank line" : $"? unknown command or name, or missing number: {line}";
        }
        Host.Frame();
        return View();
    }

    public string View()
    {
        var view = new StringBuilder();
        view.AppendLine($"lobby {(Lobby.activeSelf ? "shown" : "hidden")}: " + string.Join("  ", Slots.Select((s, i) => $"slot{i + 1} {Name(s.color)} ({Name(Borders[i].color)})")));
        view.AppendLine($"round {(GameManager.Instance.IsRunning ? "running" : "not running")}, HUD scale {Canvas.scaleFactor}");
        foreach (var character in Live<Character>())
        {
            var body = character.GetComponent<Rigidbody>();
            // Reads the private _uiPlayer field by reflection: the HUD this character is bound to.
            var hud = (UIPlayer)typeof(Character).GetField("_uiPlayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(character);
            // The first Text under a character is its Label's, since neither the character nor the
            // weapon branch carries a Text. The HUD's parent name shows which corner, or Bottom,
            // holds it.
            view.AppendLine($"{character.GetComponentsInChildren<Text>()[0].text} {Name(character.Color)} at {character.transform.position} velocity {body.velocity} mass {body.mass:0.00}"
                + $" | {hud.name} {(hud.gameObject.activeSelf ? "shown" : "hidden")} in {hud.transform.parent.name}: gauge {Gauge(hud):0.#} bump {hud.GetComponentsInChildren<Text>()[0].text}");
        }
        foreach (var bullet in Live<BulletScript>())
            view.AppendLine($"bullet at {bullet.transform.position} velocity {bullet.GetComponent<Rigidbody>().velocity}{(bullet.GetComponent<MeshRenderer>().enabled ? "" : " (hidden)")}");
        view.AppendLine($"Freddy {(Freddy.isPlaying ? "playing" : "still")} in {Name(Freddy.GetComponentsInChildren<Image>()[0].color)}");
        // Any offset at all from cameraHome counts as shaking.
        view.AppendLine($"camera {((Camera.position - cameraHome).magnitude > 0 ? "shaking" : "still")}, fireball at {Fireball.transform.position}{(Fireball.isPlaying ? " playing" : "")}");
        view.Append("played: " + string.Join(", ", Host.Played));
        // Clearing after each view means every view lists only what played since the previous one.
        Host.Played.Clear();
        return view.ToString();
    }

    /// <summary>
    /// The HUD's gauge value is the width of its first Jauge's fill image.
    /// </summary>
    public static float Gauge(UIPlayer hud) => hud.GetComponentsInChildren<Jauge>()[0]._jauge.rectTransform.sizeDelta.x;

    /// <summary>
    /// Only components on objects active in the hierarchy count, so the Prefabs templates and
    /// destroyed objects are left out; the order follows creation.
    /// </summary>
    public static List<T> Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().ToList();

    // P1 to P4 are the characters, "bullet" the newest bullet, anything else an active object by name; only enabled colliders touch.
    static Collider Contact(string name)
    {
        // "bullet" takes the last bullet found, which is the newest because copies join the object
        // list at its end. "P1" to "P4" match a live character by PlayerIndex.
        var go = name == null ? null
            : name == "bullet" ? Live<BulletScript>().LastOrDefault()?.gameObject
            : Regex.IsMatch(name, "^P[1-4]$") ? Live<Character>().Find(c => "P" + c.PlayerIndex == name)?.gameObject
            : GameObject.Find(name);
        // Null when nothing matched, the object has no Collider, or its Collider is disabled.
        return go?.GetComponent<Collider>() is { enabled: true } collider ? collider : null;
    }

    /// <summary>
    /// Colors missing from colorNames print through their own ToString.
    /// </summary>
    static string Name(Color color) => colorNames.GetValueOrDefault(color) ?? color.ToString();

    /// <summary>
    /// A RectTransform is given to the constructor so it takes the place of the plain Transform. A
    /// parentless object is deactivated before its components are added, so no Awake runs yet.
    /// Children keep a zero local position, because SetParent is called with worldPositionStays
    /// false.
    /// </summary>
    GameObject Make(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name, types.Where(t => t == typeof(RectTransform)).ToArray());
        if (parent is null)
        {
            go.SetActive(false);
            if (name != "Prefabs")
                roots.Add(go);
        }
        else
            go.transform.SetParent(parent, false);
        foreach (var type in types.Where(t => t != typeof(RectTransform)))
            go.AddComponent(type);
        return go;
    }

    // Sets serialized fields by name, as Unity's scene loading does.
    static T Set<T>(T target, params (string field, object value)[] values)
    {
        // GetField on the runtime type finds public fields and non-public fields declared on that
        // type itself. A name it cannot find gives null, and the SetValue call then throws.
        foreach (var (field, value) in values)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        // Returning the target lets calls nest, as in Huds.Add(Set(...)).
        return target;
    }
}

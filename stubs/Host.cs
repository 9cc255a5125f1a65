// Stand-in for the Unity engine (UnityEngine): the frame loop, time and input.
// Host is what the program hosting the scripts drives: it sets the input and runs one frame at a time.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static class Host
{
    internal static readonly List<GameObject> objects = new(), doomed = new();
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float resume)> routines = new();

    // Buttons pressed, keys held and keys released last one frame; an axis keeps its value until set again.
    public static readonly HashSet<string> Buttons = new(), Keys = new(), KeysUp = new();
    public static readonly Dictionary<string, float> Axes = new();

    // What was played (sounds, animations, particles, triggers) since the host last cleared it.
    public static readonly List<string> Played = new();

    // The objects that are alive and active in the hierarchy.
    public static List<GameObject> Objects => objects.Where(g => g.activeInHierarchy).ToList();

    // One frame, one fixed step: Start, FixedUpdate, bodies moved, Update, coroutines, iTween, then destruction.
    public static void Frame()
    {
        Time.time += Time.fixedDeltaTime;
        var scripts = Objects.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(s => s.enabled).ToList();
        foreach (var script in scripts.Where(s => !s.started))
        {
            script.started = true;
            script.Send("Start");
        }
        Send(scripts, "FixedUpdate");
        foreach (var body in Objects.SelectMany(g => g.components).OfType<Rigidbody>())
            body.transform.position += body.velocity * Time.fixedDeltaTime;
        Send(scripts, "Update");
        foreach (var routine in routines.ToList())
            if (routine.owner == null || Time.time >= routine.resume)
            {
                routines.Remove(routine);
                if (routine.owner != null)
                    Resume(routine.owner, routine.routine);
            }
        iTween.Step();
        Buttons.Clear();
        Keys.Clear();
        KeysUp.Clear();
        while (doomed.Count > 0)
        {
            var gone = doomed[0];
            doomed.RemoveAt(0);
            if (gone.destroyed)
                continue;
            gone.transform.parent?.children.Remove(gone.transform);
            foreach (var go in gone.Tree().ToList())
            {
                foreach (var script in go.components.OfType<MonoBehaviour>().Where(s => s.awake))
                    script.Send("OnDestroy");
                objects.Remove(go);
                go.destroyed = true;
            }
        }
    }

    // Forgets the whole scene, silently, for a fresh one.
    public static void Clear()
    {
        objects.ForEach(go => go.destroyed = true);
        objects.Clear();
        doomed.Clear();
        routines.Clear();
        Buttons.Clear();
        Keys.Clear();
        KeysUp.Clear();
        Axes.Clear();
        Played.Clear();
        iTween.shakes.Clear();
        Time.time = 0;
    }

    // Runs a coroutine to its next yield; WaitForSeconds resumes it once that much game time has passed.
    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext())
            routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
    }

    static void Send(List<MonoBehaviour> scripts, string message)
    {
        foreach (var script in scripts)
            if (script.enabled && script.gameObject.activeInHierarchy)
                script.Send(message);
    }
}

public static class Time
{
    public static float time { get; internal set; }
    public static float fixedDeltaTime => 0.02f;
}

public enum KeyCode { KeypadEnter }

public static class Input
{
    public static float GetAxis(string axisName) => Host.Axes.GetValueOrDefault(axisName);
    public static bool GetButtonDown(string buttonName) => Host.Buttons.Contains(buttonName);
    public static bool GetKey(string name) => Host.Keys.Contains(name);
    public static bool GetKeyUp(KeyCode key) => Host.KeysUp.Contains(key.ToString());
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

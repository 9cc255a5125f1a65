// Stand-in for iTween: only ShakePosition, which moves the target by random offsets within the amount
// for that time, then puts it back where it was.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween
{
    internal static readonly Dictionary<Transform, (Vector3 home, Vector3 amount, float end)> shakes = new();

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        var home = shakes.TryGetValue(target.transform, out var shake) ? shake.home : target.transform.position;
        shakes[target.transform] = (home, amount, Time.time + time);
    }

    internal static void Step()
    {
        foreach (var (target, shake) in shakes.ToList())
        {
            bool over = Time.time >= shake.end;
            if (over)
                shakes.Remove(target);
            target.position = shake.home + (over ? Vector3.zero : new Vector3(Offset(shake.amount.x), Offset(shake.amount.y), Offset(shake.amount.z)));
        }
    }

    static float Offset(float amount) => (System.Random.Shared.NextSingle() * 2 - 1) * amount;
}

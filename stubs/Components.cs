// Stand-in for the Unity engine (UnityEngine): the components the scripts use. No rendering, no collision
// detection, no physics solver: the host reports contacts, and each fixed step moves a body by its velocity.
using System;
using System.Linq;

namespace UnityEngine;

public class Rigidbody : Component
{
    public float mass = 1;
    public Vector3 velocity;

    public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;
    public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);

    // Pushes away from the point, weaker with distance, nothing past the radius.
    public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        var away = transform.position - explosionPosition;
        if (away.magnitude <= explosionRadius)
            AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
    }
}

public struct ContactPoint
{
    public Vector3 point;
}

public class Collision
{
    public Collision(Collider collider, Vector3 point) => (this.collider, contacts) = (collider, new[] { new ContactPoint { point = point } });
    public Collider collider { get; }
    public GameObject gameObject => collider.gameObject;
    public ContactPoint[] contacts { get; }
}

public class Collider : Behaviour { }
public class CapsuleCollider : Collider { }

public class Material : Object
{
    public Color color;
    internal Material Copy() => (Material)MemberwiseClone();
}

public class Renderer : Behaviour
{
    public Material sharedMaterial;
    bool ownMaterial;

    // Gives the renderer its own copy of its material on first use.
    public Material material
    {
        get
        {
            if (!ownMaterial)
                (sharedMaterial, ownMaterial) = (sharedMaterial.Copy(), true);
            return sharedMaterial;
        }
        set => (sharedMaterial, ownMaterial) = (value, true);
    }
}
public class MeshRenderer : Renderer { }

// No clips: an animation only knows whether it plays.
public class Animation : Behaviour
{
    public bool isPlaying { get; private set; }
    public void Play()
    {
        isPlaying = true;
        Host.Played.Add(name);
    }
    public void Stop() => isPlaying = false;
    public void Rewind() { }
    public void Sample() { }
}

public class Animator : Behaviour
{
    public string trigger { get; private set; }
    public void SetTrigger(string name) => Host.Played.Add(this.name + " " + (trigger = name));
}

public class AudioClip : Object
{
    public float length;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    float end;

    public bool isPlaying => Time.time < end;
    public void Play() => PlayOneShot(clip);
    public void PlayOneShot(AudioClip clip)
    {
        end = Math.Max(end, Time.time + clip.length);
        Host.Played.Add(name + " " + clip.name);
    }
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play()
    {
        isPlaying = true;
        Host.Played.Add(name);
    }
}

public class Canvas : Behaviour
{
    public float scaleFactor = 1;
}

public class Camera : Behaviour
{
    public static Camera main => Host.Objects.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
}

public class SerializeField : Attribute { }

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

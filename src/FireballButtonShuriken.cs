/*
 * Clicking this object's collider moves the assigned fireball particle system to a random spot ten
 * units up and plays it.
 */
using System;
using UnityEngine;

[Serializable]
public partial class FireballButtonShuriken : MonoBehaviour {
    public int speed;
    public ParticleSystem fireball;

    public FireballButtonShuriken() {
        speed = 200;
    }

    public virtual void OnMouseDown() {
        // The integer overload of Random.Range excludes its maximum, so x falls in -4..3 and z in
        // 3..12.
        fireball.transform.position = new Vector3(UnityEngine.Random.Range(-4, 4), 10F, UnityEngine.Random.Range(3, 13));
        fireball.Play();
    }

    public virtual void Main() {
    }
}

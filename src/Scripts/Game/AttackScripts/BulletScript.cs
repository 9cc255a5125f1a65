/*
 * Projectile spawned by Character.Attack. Set must run right after instantiation, before Start
 * queues its destruction after the lifetime, and touching a Player-tagged collider hides it, turns
 * off its collider and passes its force to that character's GetHit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletScript : MonoBehaviour {

    private float _endWidth;

    private float _lifeTime;

    private float _force;

    ContactPoint impactPoint;

	void Start () {
		this.StartCoroutine (this.Death ());
	}

    void OnCollisionEnter(Collision other)
    {
        if (other.collider.tag == "Player")
        {
            // The object is only hidden here; Death still destroys it when the lifetime ends.
            this.gameObject.GetComponent<MeshRenderer>().enabled = false;
            this.gameObject.GetComponent<CapsuleCollider>().enabled = false;
            Character character = other.gameObject.GetComponent<Character>();
            character.GetHit(this._force);
        }
    }

    public void Set(float lifetime, float endWidth, float force)
    {
        this._lifeTime = lifetime;
        this._endWidth = endWidth;
        this._force = force;
    }

    private IEnumerator Death()
    {
        yield return new WaitForSeconds(this._lifeTime);
        Destroy(this.gameObject);
    }
}

/*
 * Drives one player's body: FixedUpdate pushes its Rigidbody from movement axes suffixed with the
 * player number, and Update aims the weapon from the crosshair axes, regenerates energy on a timer
 * and mirrors energy and the hit multiplier to the bound UIPlayer. Attacks arrive through
 * InputManager's Fire1 and Fire2 events, are filtered by player number and spend energy before
 * spawning a bullet. Each hit raises a multiplier that divides the starting mass, so later
 * collisions push the body further. BindWithUI must run before Init and the first Update, because
 * both write to _uiPlayer.
 */
using UnityEngine.UI;
using UnityEngine;

public class Character : MonoBehaviour
{
    #region Constructor
    #endregion

    #region Properties
    public int PlayerIndex { get; private set; }

    public Color Color { get; private set; }

    #endregion

    #region Methods

    void Awake()
    {
        this.rbody = this.GetComponent<Rigidbody>();
        this._initMass = rbody.mass;
        this._currentMass = rbody.mass;
    }

    private void Update()
    {
        // _nextEnergyTic starts at 0, so the first frame regenerates at once.
        if (Time.time > this._nextEnergyTic)
        {
            this.RegenEnergy();
        }

        this.SyncWithUI();

        if (Input.GetKey("space"))
        {
            // While space is held, every character is moved to the Repop object's position.
            this.transform.position = GameObject.Find("Repop").transform.position;
        }

        float horizontal = Input.GetAxis("CrosshairHorizontal" + this.PlayerIndex);
        float vertical = Input.GetAxis("CrosshairVertical" + this.PlayerIndex);
        
        if (horizontal != 0 || vertical != 0)
        {
            // Stick direction as a yaw shifted by -90 degrees. Example: full right (1,0) gives -90
            // and full up (0,1) gives 0; with the stick at rest the last aim is kept.
            float angle = (Mathf.Atan2(vertical, horizontal) * Mathf.Rad2Deg) - 90;
            this._weapon.parent.eulerAngles = new Vector3(0, angle, 0);
        }
    }

    public float shakeForce;
    public float shakeTime;

    void OnCollisionEnter(Collision other)
    {
        // Only the first contact point is used for the pushes below.
        ContactPoint contact = other.contacts[0];

        if (other.collider.tag == "Sol")
        {
            // Touching the Sol-tagged ground eliminates this player: flames play, GameManager is
            // told, the camera shakes twice as hard and this body is destroyed.
            var flammes = GameObject.Find("Decor/Flammes").GetComponent<Animator>();
            flammes.SetTrigger("isShow");
            _hasLose = true;
            GameManager.Instance.HasLose(this);
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(2, 2, 2) * shakeForce, shakeTime);
            Destroy(this.gameObject);
        }
        else if (other.collider.tag == "Enceintes")
        {
            // Speaker colliders push the body back; the right ones add a -x push and the left ones
            // a +x push, at a smaller strength.
            rbody.AddForceAtPosition(Vector3.back * 350, contact.point);
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(1, 1, 1) * shakeForce, shakeTime);
        }
        else if (other.collider.tag == "EnceintesDroite")
        {
            rbody.AddForceAtPosition((Vector3.back + new Vector3(-1,0,0)) * 250, contact.point);
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(1, 1, 1) * shakeForce, shakeTime);
        }
        else if (other.collider.tag == "EnceintesGauche")
        {
           rbody.AddForceAtPosition((Vector3.back + new Vector3(1, 0, 0)) * 250, contact.point);
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(1, 1, 1) * shakeForce, shakeTime);
        }
        // This is a separate if, not part of the chain above: bumping another player adds an
        // explosion force from the contact point.
        if (other.collider.tag == "Player")
        {
            rbody.AddExplosionForce(150, contact.point, 100);
        }
    }

    public void Init(int index)
    {
        this.PlayerIndex = index;
        this._currentEnergy = this._initEnergy;
        this._uiPlayer.SetEnergy(this._currentEnergy * 100 / this._maxEnergy);
        // Listeners are kept in _fire1 and _fire2 so OnDestroy can remove exactly these delegates;
        // every character hears every player's press and Attack filters by number.
        InputManager.Instance.Fire1.AddListener(this._fire1 = delegate (int i) { this.Attack(i, this._mainAttack); });
        InputManager.Instance.Fire2.AddListener(this._fire2 = delegate (int i) { this.Attack(i, this._secondaryAttack); });
    }

    void OnDestroy()
    {
        InputManager.Instance.Fire1.RemoveListener(this._fire1);
        InputManager.Instance.Fire2.RemoveListener(this._fire2);
    }

    public void GetHit(float force)
    {
        // Mass is the starting mass divided by the summed multiplier. Example: a start mass of 1
        // and a hit of 0.5 give multiplier 1.5, mass about 0.67 and a shown value of 50.
        this._currentMultiplier += force;
        this._currentMass = this._initMass / this._currentMultiplier;
        this.rbody.mass = this._currentMass;
        this._multiplierValue = (int)((this._currentMultiplier - 1) * 100);
    }

    public void BindWithUI(UIPlayer ui)
    {
        this._uiPlayer = ui;
    }

    private void SyncWithUI()
    {
        this._uiPlayer.SetEnergy(this._currentEnergy * 100 / this._maxEnergy);
        this._uiPlayer.SetBumpMultiplier(this._multiplierValue);
    }

    private void Attack (int index, Attack attack)
    {
        if (index != this.PlayerIndex)
            return;
        
        if (!this.BurnEnergy(attack.EnergyCost))
            return;

        // Range becomes the bullet's lifetime in seconds, and Force becomes both its mass and the
        // hit force it passes to GetHit.
        Rigidbody bullet = Instantiate(attack.Bullet.GetComponent<Rigidbody>(), transform.FindChild("WeaponPivot/Weapon").position, _weapon.parent.transform.rotation);
        bullet.mass = attack.Force;
        BulletScript script = bullet.GetComponent<BulletScript>();
        script.Set(attack.Range, attack.EndWidth, attack.Force);
        bullet.transform.eulerAngles -= new Vector3(0, 0,90);
        bullet.velocity = transform.FindChild("WeaponPivot").transform.forward * attack.Speed;
    }

    private bool BurnEnergy (int value)
    {
        // The normal case pays the cost, and an attack costing more than the maximum can still
        // fire by draining energy to 0. Example: max 100 and current 30: a cost of 150 fires and
        // leaves 0, while a cost of 50 is refused.
        if (this._currentEnergy >= value)
        {
            this._currentEnergy -= value;
            this._uiPlayer.SetEnergy(this._currentEnergy * 100 / this._maxEnergy);
            return true;
        }
		else if (value > this._maxEnergy) {
			this._currentEnergy = 0;
			this._uiPlayer.SetEnergy(this._currentEnergy * 100 / this._maxEnergy);
			return true;
		}
        
        return false;
    }

    public void Set(string label, Color color)
    {
        this.Color = color;
        this.SetLabel(label);
        this._label.color = color;
        this.SetColor(color);
    }

    public void SetLabel(string text)
    {
        this._label.text = text;
    }

    void FixedUpdate ()
    {
        float horizontal = Input.GetAxis ("Horizontal" + this.PlayerIndex);
        float vertical = Input.GetAxis ("Vertical" + this.PlayerIndex);

        // _speed is a per-axis cap: when either horizontal velocity component is beyond ±_speed,
        // no force is added this step.
        if (rbody.velocity.x > _speed)
        {
            return;
        }
        if (rbody.velocity.z > _speed)
        {
            return;
        }
        if (rbody.velocity.x < -_speed)
        {
            return;
        }
        if (rbody.velocity.z < -_speed)
        {
            return;
        }

        // Example: with a fixed step of 0.02 s, a full stick adds a force of 10 along that axis.
        rbody.AddForce (new Vector3 (horizontal, 0, vertical) * _initSpeed * Time.fixedDeltaTime);
    }

    public void SetColor(Color color)
    {
        Renderer[] meshes = this.GetComponentsInChildren<Renderer>();
        // The first renderer's material is tinted and shared with the rest, so every child
        // renderer shows the same color; at least one Renderer must exist.
        Material mat = meshes[0].material;
        mat.color = color;
        for (int i = 1; i < meshes.Length; i++)
        {
            meshes[i].material = mat;
        }
    }

    private void RegenEnergy()
    {
        // Schedules the next tick, adds the tick value and clamps to _maxEnergy.
        this._nextEnergyTic = Time.time + this._energyTicTime;
        this._currentEnergy += this._energyTicValue;
        this._currentEnergy = this._currentEnergy > this._maxEnergy ? _maxEnergy : this._currentEnergy;
        this._uiPlayer.SetEnergy(this._currentEnergy * 100 / this._maxEnergy);
    }
    #endregion

    #region Fields                                                        
    [SerializeField] private string _name;
                     
    /// <summary>
    /// Velocity limit per horizontal axis checked in FixedUpdate, not the push strength.
    /// </summary>
    [SerializeField] private float _speed;
                     
    [SerializeField] private float _maxEnergy;
                     
    [SerializeField] private float _energyTicTime;
                     
    [SerializeField] private int _energyTicValue;
                     
    [SerializeField] private Attack _mainAttack;
                     
    [SerializeField] private Attack _secondaryAttack;
                     
    [SerializeField] private Transform _weapon;
                     
    [SerializeField] private Text _label;

    private float _cooldownTime;

    private UIPlayer _uiPlayer;

    private float _currentEnergy;

    private Rigidbody    rbody;

    private float _initEnergy = 20;

    private float _lastEnergyTic;

    private float _nextEnergyTic;

    /// <summary>
    /// Scale for the movement force in FixedUpdate.
    /// </summary>
    private float _initSpeed = 500;

    private bool _hasLose;

    private float _initMass;

    private float _currentMass;

    /// <summary>
    /// Starts at 1 so an unhit character keeps its starting mass and shows 0.
    /// </summary>
    private float _currentMultiplier = 1;

    private int _multiplierValue;

    private UnityEngine.Events.UnityAction<int> _fire1, _fire2;
    #endregion
}

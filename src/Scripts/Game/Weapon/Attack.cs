/*
 * Holds one attack's tuning, set in the Inspector and read-only at run time. Character spends
 * EnergyCost through BurnEnergy, uses Force as bullet mass and hit force, Range as bullet lifetime
 * in seconds, Speed as launch velocity and Bullet as the prefab whose Rigidbody is cloned, and
 * EndWidth is handed to the bullet.
 */
using System;
using UnityEngine;

public class Attack : MonoBehaviour
{
    #region Enums
    public enum EType
    {
        Primary,
        Secondary,
        Special
    }
    #endregion


    #region Properties
    public EType Type
    {
        get
        {
            return this._type;
        }
    }

    public float Force
    {
        get
        {
            return this._force;
        }
    }

    public float Range
    {
        get
        {
            return this._range;
        }
    }

    public float Speed
    {
        get
        {
            return this._speed;
        }
    }

    public float EndWidth
    {
        get
        {
            return this._endWidth;
        }
    }

    public int EnergyCost
    {
        get
        {
            return this._energyCost;
        }
    }

    public float Cooldown
    {
        get
        {
            return this._cooldown;
        }
    }

    public GameObject Bullet
    {
        get
        {
            return this._bullet;
        }
    }
    #endregion

    #region Fields
    [SerializeField]
    private EType _type;

    [SerializeField]
    private float _force;

    [SerializeField]
    private float _range;

    [SerializeField]
    private float _endWidth;

    [SerializeField]
    private float _speed;

    [SerializeField]
    private int _energyCost;

    [SerializeField]
    private float _cooldown;

    [SerializeField]
    private GameObject _bullet;
    #endregion
}

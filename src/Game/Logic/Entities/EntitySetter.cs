/*
 * Holds min/max ranges for an entity's spawn settings (health, points value, speeds, acceleration,
 * hover height, bonus duration and ammo count) plus a fixed gadget and weapon type. Each getter
 * draws a random value from its range, or returns the exact value when both ends match. Property
 * setters collapse a range to one value, the Set methods store an ordered range, and the Bump
 * methods scale both ends by a ratio. Entity.Set and its subclasses read one draw per property, so
 * repeated reads of a ranged property may differ.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Logic.Entities {

[Serializable]
public class EntitySetter {

    /// <summary>
    ///     Entity health. Greater or equal 0.
    /// </summary>
    [SerializeField] protected float _healthMax;
    /// <summary>
    /// Lower bound for health draws; the min/max pairs below follow the same scheme.
    /// </summary>
    [SerializeField] protected float _healthMin;
    /// <summary>
    ///     Entity "something value". Points, for example.
    /// </summary>
    [SerializeField] protected uint _valueMax;
    /// <summary>
    /// Points range; Entity.Set copies one draw into Entity.value.
    /// </summary>
    [SerializeField] protected uint _valueMin;
    /// <summary>
    /// The gadget and weapon types are fixed choices, not ranges; the pickup entities' Set methods
    /// copy them.
    /// </summary>
    [SerializeField] protected Gadgets.Gadget.Type _gadgetType;
    [SerializeField] protected Game.Weapons.Weapon.Type _weaponType;

    /// <summary>
    ///     Entity max speed.
    /// </summary>
    [SerializeField] protected float _maxSpeedMax = 5f;
    /// <summary>
    /// Both ends default to 5, matching Entity.maxSpeed, so an untouched setter yields a fixed max
    /// speed.
    /// </summary>
    [SerializeField] protected float _maxSpeedMin = 5f;
    /// <summary>
    ///     Enemies initial speed.
    /// </summary>
    [SerializeField] protected float _startSpeedMax = 1f;
    [SerializeField] protected float _startSpeedMin = 1f;
    /// <summary>
    ///     Acceleration (for enemies).
    /// </summary>
    [SerializeField] protected float _accelerationMax = 1f;
    [SerializeField] protected float _accelerationMin = 1f;
    /// <summary>
    ///     Hover height.
    /// </summary>
    [SerializeField] protected float _hoverHeightMax = 1f;
    [SerializeField] protected float _hoverHeightMin = 1f;
    /// <summary>
    ///     Bonus duration length.
    /// </summary>
    [SerializeField] protected float _durationMax = 8f;
    /// <summary>
    /// Duration defaults to the range 2..8, so each read returns a fresh random length until a
    /// fixed value is set.
    /// </summary>
    [SerializeField] protected float _durationMin = 2f;

    /// <summary>
    /// Minimal amount of projectiles in crate / entity
    /// </summary>
    [SerializeField] protected float _minProjectilesAmount = 10;

    /// <summary>
    /// Maximal amount of projectiles in crate / entity
    /// </summary>
    [SerializeField] protected float _maxProjectilesAmount = 15;

    #region public methods
    public float health {
        get {
            return GetHealth();
        }
        set {
            // Setting both ends equal makes the getter return exactly this value without a random
            // draw.
            _healthMax = _healthMin = value;
        }
    }

    public float maxSpeed {
        get {
            return GetMaxSpeed();
        }
        set {
            _maxSpeedMax = _maxSpeedMin = value;
        }
    }

    public uint value {
        get {
            return GetValue();
        }
        set {
            _valueMax = _valueMin = value;
        }
    }

    public float startSpeed {
        get {
            return GetStartSpeed();
        }
        set {
            _startSpeedMax = _startSpeedMin = value;
        }
    }

    public float acceleration {
        get {
            return GetAcceleration();
        }
        set {
            _accelerationMax = _accelerationMin = value;
        }
    }

    public float hoverHeight {
        get {
            return GetHoverHeight();
        }
        set {
            _hoverHeightMax = _hoverHeightMin = value;
        }
    }

    public Gadgets.Gadget.Type gadgetType {
        get {
            return _gadgetType;
        }
        set {
            _gadgetType = value;
        }
    }

    public Weapons.Weapon.Type weaponType {
        get {
            return _weaponType;
        }
        set {
            _weaponType = value;
        }
    }

    public float duration
    {
        get
        {
            return GetDuration();
        }
        set
        {
            _durationMax = _durationMin = value;
        }
    }

    /// <summary>
    /// Number of projectiles in crate / entity
    /// </summary>
    public int projectilesAmount
    {
        get
        {
            return GetProjectilesAmount();
        }

        set
        {
            // The int is stored in float fields; GetProjectilesAmount truncates it back to int.
            _minProjectilesAmount = _maxProjectilesAmount = value;
        }
    }

    public void SetHealth(float minh, float maxh = float.NaN)
    {
        SetGeneric(ref _healthMin, ref _healthMax, minh, maxh);
    }
    public float GetHealth() { return Get(_healthMin, _healthMax); }
    public void BumpHealth(float ratio)
    {
        Bump(ratio, ref _healthMin, ref _healthMax);
    }

    public void SetMaxSpeed(float mins, float maxs = float.NaN)
    {
        SetGeneric(ref _maxSpeedMin, ref _maxSpeedMax, mins, maxs);
    }
    public float GetMaxSpeed() { return Get(_maxSpeedMin, _maxSpeedMax); }
    public void BumpMaxSpeed(float ratio)
    {
        Bump(ratio, ref _maxSpeedMin, ref _maxSpeedMax);
    }

    public void SetValue(uint v)
    {
        // uint has no NaN default, so this single-value overload collapses the range through the
        // value property.
        value = v;
    }
    public void SetValue(uint minv, uint maxv)
    {
        SetGeneric(ref _valueMin, ref _valueMax, minv, maxv);
    }
    public uint GetValue() { return Get(_valueMin, _valueMax); }
    public void BumpValue(float ratio)
    {
        Bump(ratio, ref _valueMin, ref _valueMax);
    }

    public void SetStartSpeed(float mins, float maxs = float.NaN)
    {
        SetGeneric(ref _startSpeedMin, ref _startSpeedMax, mins, maxs);
    }
    public float GetStartSpeed() { return Get(_startSpeedMin, _startSpeedMax); }
    public void BumpStartSpeed(float ratio)
    {
        Bump(ratio, ref _startSpeedMin, ref _startSpeedMax);
    }

    public void SetAcceleration(float mina, float maxa = float.NaN)
    {
        SetGeneric(ref _accelerationMin, ref _accelerationMax, mina, maxa);
    }
    public void SetHoverHeight(float minh, float maxh = float.NaN)
    {
        SetGeneric(ref _hoverHeightMin, ref _hoverHeightMax, minh, maxh);
    }
    public float GetAcceleration() { return Get(_accelerationMin, _accelerationMax); }
    public float GetHoverHeight() { return Get(_hoverHeightMin, _hoverHeightMax); }
    public void BumpAcceleration(float ratio)
    {
        Bump(ratio, ref _accelerationMin, ref _accelerationMax);
    }

    public void SetDuration(float mins, float maxs = float.NaN)
    {
        SetGeneric(ref _durationMin, ref _durationMax, mins, maxs);
    }
    public float GetDuration() { return Get(_durationMin, _durationMax); }

    /// <summary>
    /// Returns amount of projectiles from interval from _minProjectilesAmount to _maxProjectilesAmount
    /// </summary>
    public int GetProjectilesAmount() {return (int) Get(_minProjectilesAmount, _maxProjectilesAmount); }

    public void BumpDuration(float ratio)
    {
        Bump(ratio, ref _durationMin, ref _durationMax);
    }
    #endregion

    #region protected methods
    protected static void SetGeneric<T>(ref T min, ref T max, T smin, T smax) {
        // NaN is the missing-max default of the float Set methods, so a lone argument gives a
        // fixed value, e.g. SetHealth(7) stores 7..7; uint ranges never match this float test.
        if (smax is float f && float.IsNaN(f))
            smax = smin;
        // Reversed ends are swapped: SetMaxSpeed(8, 3) stores min 3, max 8.
        if (Comparer<T>.Default.Compare(smin, smax) > 0) {
            min = smax;
            max = smin;
        } else {
            min = smin;
            max = smax;
        }
    }


    /// <summary>
    /// The uint arguments convert to float, so Random.Range picks a float in min..max and the cast
    /// truncates it; for 10..20 the result is 10 to 19, or 20 only on an exact top draw.
    /// </summary>
    protected static uint Get(uint min, uint max) {
        if (min == max)
            return min;
        else
            return (uint)UnityEngine.Random.Range(min, max);
    }

    protected static float Get(float min, float max) {
        // A NaN max or equal ends skip the random draw and return min.
        if (float.IsNaN(max) || min == max)
            return min;
        else
            return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Scales both ends by 1 + ratio and truncates, e.g. 15 with ratio 0.1 gives 16.5, stored as
    /// 16.
    /// </summary>
    protected static void Bump(float ratio, ref uint min, ref uint max) {
        min = (uint)(min * (1f + ratio));
        max = (uint)(max * (1f + ratio));
    }

    /// <summary>
    /// E.g. health 10..20 with ratio 0.5 becomes 15..30.
    /// </summary>
    protected static void Bump(float ratio, ref float min, ref float max) {
        min = min * (1f + ratio);
        max = max * (1f + ratio);
    }
    #endregion
}
}

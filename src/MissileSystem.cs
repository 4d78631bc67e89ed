/*
 * Drives a group of missile sets from one component and supplies the objects they use. Awake runs
 * Initialize once. It builds an inactive template carrying a Missile, two GameObjectPools (one
 * from the template and one from missileAsset), the angle-offset rotation matrix, and maxAnimation
 * MissileSet instances configured from the inspector fields. Each frame Update forwards to every
 * set. Shoot hands a request to a single set chosen by a rotating counter, while Stop and
 * ClearMissiles fan out to all sets. Dispose disposes the sets, clears both pools, destroys the
 * template and then destroys this object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MissileSystem : MonoBehaviour
{
	public Animator		normlizedAnimation;
	public GameObject	missileAsset;
	public int			maxAnimation;
	public int			maxShootPerAnimation;
	public int			assetSortingOrder;
	public bool			faceToCamera;

	public Vector3		angleOffset = Vector3.zero;

	public string		shootStateName = "shoot";
	public float		shootInterval = 1.0f;
	public Vector2		heightFactorRange = new Vector2(1.0f, 1.5f);
	public Vector2		animationSpeedRange = new Vector2(1.0f, 1.0f);

	public float		assetScaleFactor = 1.0f;
	public string		assetSortingLayer = "Default";

	/// <summary>
	/// Rotation-only matrix built from angleOffset in Initialize; OffsetVector3 uses
	/// MultiplyVector, so translation never applies to the vectors it rotates.
	/// </summary>
	private Matrix4x4			_offsetMatrix = new Matrix4x4();

	/// <summary>
	/// Keeps Initialize from building sets, pools and the template twice when it is called both
	/// explicitly and from Awake.
	/// </summary>
	private bool				_initialized = false;
	private GameObject			_missileTemplate;

	private List<MissileSet>	_missileSets = new List<MissileSet>();

	private GameObjectPool		_missilePool;
	private GameObjectPool		_missileAssetPool;

	/// <summary>
	/// Only ever incremented by GetRandomSet to step through the sets; it is never seeded.
	/// </summary>
	private int					_randomSeed;

	public void Initialize()
	{
		if (_initialized) {
			return;
		}

		// The template is kept inactive and parented to this system, so the pool copies it without
		// it ever showing, and it is tied to the system's lifetime.
		_missileTemplate = new GameObject();
		_missileTemplate.SetActive(false);
		_missileTemplate.name = "missile";
		_missileTemplate.transform.parent = this.transform;
		_missileTemplate.AddComponent<Missile>();

		_missilePool = new GameObjectPool();
		_missilePool.Initialize(_missileTemplate, gameObject);

		_missileAssetPool = new GameObjectPool();
		// missileAsset must be assigned before Awake, because reading its gameObject here would
		// otherwise throw.
		_missileAssetPool.Initialize(missileAsset.gameObject, gameObject);

		// For example, angleOffset (0,0,90) turns Vector3.right into Vector3.up.
		_offsetMatrix.SetTRS(Vector3.zero, Quaternion.Euler(angleOffset), Vector3.one);

		// The sets are created last, once the pools and the matrix exist, because each set is
		// handed this system.
		InitializeSet();

		_initialized = true;
	}

	public void Dispose()
	{
		_initialized = false;

		// The sets are disposed before the pools are cleared.
		ClearSet();
		ClearPools();

		_missilePool = null;
		_missileAssetPool = null;

		Destroy(_missileTemplate);
		_missileTemplate = null;

		Destroy(gameObject);
	}

	private void Awake()
	{
		Initialize();
	}

	void Update()
	{
		UpdateSet();
	}

	private void InitializeSet()
	{
		MissileSet set = null;
		// Builds one set per maxAnimation; zero or a negative value gives no sets, and Shoot then
		// does nothing.
		for (int i = 0; i < maxAnimation; i++) {
			set = new MissileSet(this);
			set.ShootStateName = shootStateName;
			set.ShootInterval = shootInterval;
			set.MaxShoot = maxShootPerAnimation;
			_missileSets.Add(set);
		}

	}

	private void UpdateSet()
	{
		for (int i = 0; i < _missileSets.Count; i++) {
			_missileSets[i].Update();
		}

	}

	private void ClearSet()
	{
		for (int i = 0; i < _missileSets.Count; i++) {
			_missileSets[i].Dispose();
		}
		_missileSets.Clear();
	}

	private MissileSet GetRandomSet()
	{
		if (_missileSets.Count <= 0) {
			return null;
		}

		// Pre-increments, then wraps: with 3 sets, successive calls pick index 1, then 2, then 0,
		// then 1, so the sets take turns rather than being chosen at random.
		int index = (_randomSeed += 1) % _missileSets.Count;

		return _missileSets[index];
	}

	/// <summary>
	/// A null source or target drops the shot silently; positions are read once, at call time.
	/// </summary>
	public void Shoot(GameObject source, GameObject target, int tag = 0)
	{
		if (source == null || target == null) {
			return;
		}

		Shoot(source.transform.position, target.transform.position, tag);
	}

	public void Shoot(Vector3 source, Vector3 target, int tag = 0)
	{
		var set = GetRandomSet();
		if (set != null) {
			// The tag travels with the shot so a later Stop(tag) can address it across every set.
			set.Shoot(source, target, tag);
		}
	}

	public void Stop(int tag = 0)
	{
		for (int i = 0; i < _missileSets.Count; i++) {
			_missileSets[i].Stop(tag);
		}
	}

	public void ClearMissiles()
	{
		for (int i = 0; i < _missileSets.Count; i++) {
			_missileSets[i].Clear();
		}
	}

	public void ClearPools()
	{
		if (_missileAssetPool != null) {
			_missileAssetPool.Clear();
		}

		if (_missilePool != null) {
			_missilePool.Clear();
		}
	}

	#region methods for NormlizedAnimation

	public Animator CreateAnimation()
	{
		// Makes a fresh copy on each call and returns it disabled; the caller owns it and hands it
		// back through DestoryAnimation.
		var obj = GameObject.Instantiate(normlizedAnimation.gameObject) as GameObject;
		obj.transform.parent = transform;
		var animation = obj.GetComponent<Animator>();
		animation.enabled = false;
		return animation;
	}

	public float GenerateRandomAnimationSpeed()
	{
		return UnityEngine.Random.Range(animationSpeedRange.x, animationSpeedRange.y);
	}

	public void DestoryAnimation(Animator animtion)
	{
		if (null == animtion) {
			return ;
		}

		GameObject.Destroy(animtion.gameObject);

	}

	#endregion

	#region methods for missile

	public Missile CreateMissile()
	{
		// Returns null before Initialize or after Dispose, when no pool exists.
		if (_missilePool == null) {
			return null;
		}

		var obj = _missilePool.Allocate();
		if (obj == null) {
			return null;
		}

		obj.transform.parent = transform;

		var missile = obj.GetComponent<Missile>();
		// Adds the component if the pooled object lacks one.
		if (missile == null) {
			missile = obj.AddComponent<Missile>();
		}

		// Each missile draws its own height factor; the default range (1, 1.5) gives a value
		// between 1.0 and 1.5.
		missile.heightScaleFactor = UnityEngine.Random.Range(heightFactorRange.x, heightFactorRange.y);
		missile.system = this;
		return missile;
	}

	public void DestoryMissile(Missile missile)
	{
		if (null == missile) {
			return ;
		}
		// The missile is cleared before its object goes back to the pool.
		missile.Clear();

		_missilePool.Release(missile.gameObject);

	}
	#endregion

	#region methods for missle attachment asset

	public GameObject CreateMissileAsset()
	{
		var obj = _missileAssetPool.Allocate();
		// Uses the layer resolved in MissileSystemManager.Awake; if that never ran, the static
		// field is still 0.
		obj.layer = MissileSystemManager.RendererLayer;
		return obj;
	}

	public void DestoryMissileAsset(GameObject missileAsset)
	{
		if (null == missileAsset) {
			return ;
		}
		_missileAssetPool.Release(missileAsset);
	}

	#endregion


	public Vector3 OffsetVector3(Vector3 vector)
	{
		return _offsetMatrix.MultiplyVector(vector);
	}

}

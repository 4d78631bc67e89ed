/*
 * Sets up the hero's display model. On Awake it takes the current hero from the game engine when
 * one is available, caches the Animator, and mounts the base weapon prefabs on the hand bones. It
 * also collects the base body-part renderers whose material exposes the skin dye property; SetSkin
 * later recolours exactly those renderers. OnEnable syncs hero data only when Awake found a hero.
 */
using UnityEngine;
using System.Collections.Generic;


public class HeroEquipments : MonoBehaviour
{
	public bool female = false;
	public Transform rootBone = null;
	public Transform leftHand = null;
	public Transform rightHand = null;

	//-- Base
	public GameObject[] baseChest = null;
	public GameObject[] baseLeg = null;
	public GameObject[] baseHelm = null;
	public GameObject[] baseGloves = null;
	public GameObject[] baseHair = null;
	public GameObject[] baseHead = null;
	public GameObject[] baseRightWeaponPrefab = null;
	public GameObject[] baseLeftWeaponPrefab = null;

	private GameObject[] _baseWeapons = null;

	public const string SkinProperty = "_SkinDye";
	public const string PrimaryDyeProperty = "_PrimaryDye";

	/// <summary>
	/// Filled once in Awake; SetSkin iterates only these renderers.
	/// </summary>
	private List<Renderer> _baseSkinRenderer = new List<Renderer>();

	/// <summary>
	/// Starts black, so a first SetSkin call with black changes nothing.
	/// </summary>
	private Color _currentSkin = Color.black;

	private bool _customizeMode = false;

	private Animator _animator;
	public Animator Animator { get { return _animator; }}

	private HeroData _heroData = null;

	private Dictionary<int, EquipmentModel> _equipmentInst = new Dictionary<int, EquipmentModel>();

	public bool CustomizeMode
	{
		get {
			return _customizeMode;
		}
		set {
		}
	}

	void Awake()
	{
		if(GameEngine.IsAvailable)
		{
			GameEngine engine = GameEngine.Instance;
			if(engine != null && engine.PlayerData != null)
			{
				_heroData = engine.PlayerData.CurrentHero;
			}
		}

		_animator = GetComponent<Animator>();
		InitBaseEquipmentModel();
		VarifyRendererProperty(baseChest, _baseSkinRenderer, SkinProperty);
		VarifyRendererProperty(baseLeg, _baseSkinRenderer, SkinProperty);
		VarifyRendererProperty(baseHelm, _baseSkinRenderer, SkinProperty);
		VarifyRendererProperty(baseGloves, _baseSkinRenderer, SkinProperty);
		VarifyRendererProperty(baseHair, _baseSkinRenderer, SkinProperty);
		VarifyRendererProperty(baseHead, _baseSkinRenderer, SkinProperty);
	}

	void OnEnable()
	{
		// start sync data and refresh equipments.
		if(_heroData != null) SyncData();
	}

	void OnDisable()
	{
		if(_heroData != null)
		{
		}
	}

	void SyncData()
	{
		if(_heroData == null) return;
	}

	public void InitBaseEquipmentModel()
	{
		int count = 0;
		// The first pass counts non-null prefabs so the array is sized exactly. When there are
		// none, the method returns and _baseWeapons stays null.
		for(int i = 0, c = baseRightWeaponPrefab.Length; i < c; i++)
		{
			if(baseRightWeaponPrefab[i] != null) count ++;
		}
		for(int i = 0, c = baseLeftWeaponPrefab.Length; i < c; i++)
		{
			if(baseLeftWeaponPrefab[i] != null) count ++;
		}
		if(count <= 0)
		{
			return;
		}
		_baseWeapons = new GameObject[count];
		int index = 0;
		Transform root;
		// Null prefabs are skipped before index advances, which keeps index in step with the
		// count: right [A, null] and left [B] give count 2, with A at 0 and B at 1. A failed
		// instantiate leaves its slot null but still advances index, and a missing hand bone falls
		// back to this object's transform.
		for(int i = 0, c = baseRightWeaponPrefab.Length; i < c; i++)
		{
			root = rightHand ? rightHand : transform;
			if(baseRightWeaponPrefab[i] == null) continue;
			GameObject weapon = GameObject.Instantiate(baseRightWeaponPrefab[i]) as GameObject;
			if(weapon)
			{
				// Resetting local position, rotation and scale after parenting seats the weapon
				// exactly on the hand.
				weapon.transform.parent = root;
				weapon.transform.localPosition = Vector3.zero;
				weapon.transform.localRotation = Quaternion.identity;
				weapon.transform.localScale = Vector3.one;
				_baseWeapons[index] = weapon;
			}
			index++;
		}
		for(int i = 0, c = baseLeftWeaponPrefab.Length; i < c; i++)
		{
			root = leftHand ? leftHand : transform;
			if(baseLeftWeaponPrefab[i] == null) continue;
			GameObject weapon = GameObject.Instantiate(baseLeftWeaponPrefab[i]) as GameObject;
			if(weapon)
			{
				weapon.transform.parent = root;
				weapon.transform.localPosition = Vector3.zero;
				weapon.transform.localRotation = Quaternion.identity;
				weapon.transform.localScale = Vector3.one;
				_baseWeapons[index] = weapon;
			}
			index++;
		}
	}

	public Color GetSkinDye()
	{
		return _currentSkin;
	}

	/// <summary>
	/// Sets the skin color.
	/// The renders will apply this skin value is which has _SkinDye property.
	/// 
	/// Call this function will check current skin value to skip repeated call.
	/// </summary>
	/// <param name="skin">Skin.</param>
	public void SetSkin(Color skin)
	{
		if(skin == _currentSkin)
		{
			return;
		}
		_currentSkin = skin;

		int count = _baseSkinRenderer.Count;
		for(int i = 0; i < count; i++)
		{
			Renderer render = _baseSkinRenderer[i];
			if(render)
			{
				// Renderer.material gives each renderer its own material instance, so the dye
				// changes this model only, not the shared asset.
				render.material.SetColor(HeroEquipments.SkinProperty, skin);
			}
		}
	}

	void VarifyRendererProperty(GameObject[] inBase, List<Renderer> ioList, string inProperty)
	{
		if(inBase == null)
		{
			return;
		}
		for(int i = 0, count = inBase.Length; i < count; i ++)
		{
			Renderer render = inBase[i].GetComponent<Renderer>();
			// Only renderers whose shared material declares the property are kept, so SetColor is
			// called only on materials that had it when collected.
			if(render && render.sharedMaterial && render.sharedMaterial.HasProperty(inProperty))
			{
				ioList.Add(render);
			}
		}
	}

	void OnDestroy()
	{
	}

	EquipmentModel GetEquipmentInst(int inID)
	{
		if(inID == Hero_EquipmentData.InvalidID)
		{
			return null;
		}
		return null;
	}
}

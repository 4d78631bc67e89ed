/*
 * Drives one locked rural block in the city scene, from the locked display through the unlock
 * animation. Init reads the block's config and the city's block state. A locked block hides its
 * slot plots, may show a can-unlock effect, and listens for city data changes. OnClick either
 * opens RuralBlockUnlockDialog or, when the stronghold level is too low, shows a toast and a
 * shake. After an unlock request returns, the dialog calls UnlockBlock, which chains AfterUnlock,
 * an iTween fade through Fade and OnFadeComplete, and then ShowPlots, which reveals the plots and
 * deactivates the block; Init must set rbi before the other members run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class RuralBlock : MonoBehaviour {

    public const string EffectPath = "Prefab/VFX/";
    public const string canUnlockEffectName = "fx_jiesoudikuai";
    public const string unlockEffectName = "fx_jianzhu_yan";
    /// <summary>
    /// Length in seconds of the alpha fade from 1 to 0 in AfterUnlock.
    /// </summary>
    private const float playtime = 1.0f;

	public string id;
    private bool show;
    private RuralBlockInfo rbi;
    [HideInInspector]
    public GameObject canUnlockEffect;
    [HideInInspector]
    public GameObject UnlockEffect;
    /// <summary>
    /// Delay in seconds between the end of the fade and ShowPlots revealing the plots; with the
    /// defaults the block disappears focusBuildingTime + 1 + 1.5 seconds after UnlockBlock.
    /// </summary>
    public float waittime = 1.5f;
    
    public bool Show
    {
        get
        {
            DB.CityData _playerCityData = DB.DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
            string blockId = rbi.internalId.ToString();

            // The block counts as open only when the city's blockInfo has an entry for its
            // internalId whose text is exactly "1"; a null map or a missing key gives false, and
            // Init hides the object when this is true.
            if (_playerCityData.blockInfo != null && _playerCityData.blockInfo.ContainsKey(blockId) && "1" == _playerCityData.blockInfo[blockId].ToString())
            {
                show = true;
            }
            else
            {
                show = false;
            }

            return show;
        }
    }

	/// <summary>
	/// Undoes the unlock visuals: stops listening, restores full alpha and re-enables every
	/// collider, inactive ones included.
	/// </summary>
	public void Dispose ()
	{
        DB.DBManager.inst.DB_City.onDataChanged -= OnBlockDataChange;
        Fade(1.0f);
        BoxCollider[] fb = this.GetComponentsInChildren<BoxCollider>(true);
        if (fb != null)
        {
            foreach (BoxCollider tmp in fb)
            {
                tmp.enabled = true;
            }
        }

	}

	// Use this for initialization
	public void Init () 
    {
        rbi = ConfigManager.inst.DB_RuralBlock.GetData(id);

        // A missing config leaves the object as it is and never subscribes to data changes.
        if (null == rbi)
        {
            return;
        }

        // Locked: show the block, hide the plots under it and wait for city data changes that may
        // make it unlockable.
        if (false == Show)
        {
            this.gameObject.SetActive(true);
            
            //lock click effect
            foreach (int slotid in rbi.slots)
            {
                CityPlotController.SetVisible(slotid, false);
            }

            BroadcastCanUnlockEffect();

            DB.DBManager.inst.DB_City.onDataChanged += OnBlockDataChange;
        }
        else
        {
            this.gameObject.SetActive(false);
            // Open: hide the block and show only the plots that hold no building yet.
            foreach (int slotid in rbi.slots)
            {
                if (false == CitadelSystem.inst.CheckSlotHasBuilding(slotid))
                {
                    CityPlotController.SetVisible(slotid, true);
                }
            }

            DB.DBManager.inst.DB_City.onDataChanged -= OnBlockDataChange;
        }

	}
	
    void OnClick()
    {
        // The gate is the stronghold's level, whatever the local name says; reaching reqLevel
        // opens the dialog with this GameObject as target so the dialog can call UnlockBlock back.
        int _barracksLv = CitadelSystem.inst.MStronghold.mBuildingItem.mLevel;
        if (_barracksLv >= rbi.reqLevel)
        {
            UI.UIManager.inst.OpenDlg("RuralBlock/RuralBlockUnlockDialog",
                                    new RuralBlockUnlockDialog.Parameter()
                                    {
                                        curRbi = rbi,
                                        target = this.gameObject,
                                    }, true, true, true);
        }
        else
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            // The toast takes the required level through the "NO." parameter, e.g. reqLevel 5
            // fills it with "5".
            para.Add("NO.", rbi.reqLevel.ToString());
            string tipContent = I2.Loc.ScriptLocalization.GetWithPara("toast_rural_area_unlock_description", para);
            UI.UIManager.inst.toast.Show(tipContent, null, 4);
            
            Twinkler twn = this.gameObject.AddComponent<Twinkler>();
            twn.Twinkle(Twinkler.Mode.ONCE);

            AudioManager.Instance.PlaySound("sfx_rural_locked_rural_area", false);

            Animator anim = GetComponent<Animator>();
            if (null != anim)
            {
                anim.Play("tree_shake");
            }
        }
        // Runs on both branches, so any hint on this block is cleared on every click.
        LinkerHub.Instance.DisposeHint(this.transform);
        
    }

    void OnBlockDataChange(long cityid)
    {
        // City data events fire for any city; only the player's own city can change this block.
        if (cityid == PlayerData.inst.cityId)
        {
            BroadcastCanUnlockEffect();
        }
    }
    /// <summary>
    /// Halves each sprite's RGB for 0.2 seconds, then doubles it back, e.g. 0.8 becomes 0.4 and
    /// returns to 0.8; alpha is left alone.
    /// </summary>
    IEnumerator ClickEffect()
    {
        //change object to darker.
        SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            Color color = sr.color;
            color.r *= 0.5f;
            color.g *= 0.5f;
            color.b *= 0.5f;
            sr.color = color;
        }
        
        yield return new WaitForSeconds(0.2f);
        
        //after 0.2sec, restore object color.
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            Color color = sr.color;
            color.r *= 2.0f;
            color.g *= 2.0f;
            color.b *= 2.0f;
            sr.color = color;
        }
    }

    private void BroadcastCanUnlockEffect()
    {
        if (null == this.gameObject)
        {
            return;
        }
        // Spawns the effect only once the stronghold reaches reqLevel, and the null check keeps
        // repeated data events from stacking copies.
        if (rbi.reqLevel <= CitadelSystem.inst.MStronghold.mBuildingItem.mLevel
            && null == canUnlockEffect)
        {
            canUnlockEffect = Instantiate(AssetManager.Instance.HandyLoad(EffectPath + canUnlockEffectName, null)) as GameObject;
            canUnlockEffect.transform.parent = this.transform;
            canUnlockEffect.transform.localPosition = Vector3.zero;
        }
    }

    public void UnlockBlock()
    {
        if (null != canUnlockEffect)
        {
            GameObject.Destroy(canUnlockEffect);
        }
        // Disabling colliders stops further clicks during the animation; this lookup skips
        // inactive children, unlike the one in Dispose.
        BoxCollider[] fb = this.GetComponentsInChildren<BoxCollider>();
        if (fb != null)
        {
            foreach (BoxCollider tmp in fb)
            {
                tmp.enabled = false;
            }
        }
        this.StartCoroutine(AfterUnlock());
    }

    IEnumerator AfterUnlock()
    {
        // Waits for the camera focus time before the effect and the falldown animation play.
        yield return new WaitForSeconds(CitadelSystem.inst.CMP.focusBuildingTime);
        UnlockEffect = Instantiate(AssetManager.Instance.HandyLoad(EffectPath + unlockEffectName, null)) as GameObject;
        UnlockEffect.transform.parent = this.transform;
        UnlockEffect.transform.localPosition = Vector3.zero;

        Animator anim = GetComponent<Animator>();
        if (null != anim)
        {
            anim.Play("tree_falldown");
        }

        // iTween sends the current value, going from 1 to 0, to Fade on each update over playtime
        // seconds, then calls OnFadeComplete by name, so both method names must stay as written.
        Hashtable param = iTween.Hash("from", 1, "to", 0, "time", playtime, "easetype", "Linear",
        "onupdatetarget", gameObject, "onupdate", "Fade",
        "oncompletetarget", gameObject, "oncomplete", "OnFadeComplete");

        iTween.ValueTo(gameObject, param);
    }

    IEnumerator ShowPlots()
    {
        yield return new WaitForSeconds(waittime);
        // Unlike Init, this shows every slot plot whether or not it holds a building.
        foreach (int slotid in rbi.slots)
        {
            CityPlotController.SetVisible(slotid, true);
        }
        gameObject.SetActive(false);
    }

    void Fade(float value)
    {
        // Includes inactive sprites and changes only alpha, so Fade(1.0f) in Dispose restores full
        // opacity.
        SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            Color color = sr.color;
            color.a = value;
            sr.color = color;
        }
    }

    private void OnFadeComplete()
    {        
        if (null != UnlockEffect)
        {
            GameObject.Destroy(UnlockEffect);
        }

        this.StartCoroutine(ShowPlots());  
    }

}

/*
 * Plain singleton object, not a component, that holds the vault's server requests and effects.
 * Each request posts the player's uid to an action port. Load responses are stored in DB_Treasury
 * with the current server timestamp before any callback runs or the dialog opens. One coin method
 * hands off to RewardsCollectionAnimator; the coroutine overload fans copies of an object toward a
 * target, each flown by its own Shooter component.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UI;
using DB;

public class VaultFunHelper {

    /// <summary>
    /// Delay before the next coin; reset to 0 at the start of each fan and raised by 0.01 per coin.
    /// </summary>
    public float timeInterval;
    public float minAlpha = 0.05f;
    public float randomMinAlpha = 0.9f;
    public float randomMaxAlpha = 0.99f;
    public float angle = 10f;

    public float animScale = 50;
    public float absorbBaseSpeedBCR = 1200;
    public float absorbAccelerationBCR = 1500;
    public float speedFactorBCR = 1000;
    public float reductionTimeBCR = 1;
    public float xPositionOffset = 350f;
    private Matrix4x4 _offsetMatrix = new Matrix4x4();

    private static VaultFunHelper _instance = null;
    /// <summary>
    /// Created on first access and shared afterwards.
    /// </summary>
    public static VaultFunHelper Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new VaultFunHelper();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Must run as a coroutine on a MonoBehaviour and never ends by itself. After one frame it
    /// picks a target alpha between 0.9 and 0.99, then fades from minAlpha up to it and back. Each
    /// leg takes about one second, because i grows by frame time times driftSpeed 1.
    /// </summary>
    public IEnumerator BreathingEffect(UIProgressBar progressSlider)
    {
        yield return null;

        float targetAlpha = Utils.RndRange(randomMinAlpha, randomMaxAlpha);
        float driftSpeed = 1.0f;

        while (true)
        {
            for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * driftSpeed)
            {
                progressSlider.alpha = Mathf.Lerp(minAlpha, targetAlpha, i);
                yield return null;
            }

            for (float i = 0.0f; i < 1.0f; i += Time.deltaTime * driftSpeed)
            {
                progressSlider.alpha = Mathf.Lerp(targetAlpha, minAlpha, i);
                yield return null;
            }
        }
    }

    public void RequestVaultData(Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);

        MessageHub.inst.GetPortByAction("player:loadUserBank").SendLoader(postData, (ret, data) =>
        {
            // The callback runs only on success with data present; a failed load gives no
            // callback.
            if(ret && data != null)
            {
                DBManager.inst.DB_Treasury.UpdateDatas(data as Hashtable, NetServerTime.inst.ServerTimestamp);
                
                if(callback != null)
                {
                    callback(ret, data);
                }
            }
        }, true, false);
    }

    public void ShowVault(Action callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);

        // The dialog opens only on success, and the callback is handed to it to run when it hides.
        MessageHub.inst.GetPortByAction("player:loadUserBank").SendRequest(postData, (ret, data) => 
        {
            // success
            if (ret && data != null)
            {
                DBManager.inst.DB_Treasury.UpdateDatas(data as Hashtable, NetServerTime.inst.ServerTimestamp);

                VaultDlg.Parameter param = new VaultDlg.Parameter();
                param.func = callback;               
                UIManager.inst.OpenDlg("Vault/VaultDlg", param, true, true, true); 
            }                      
        }, true);
    }

    public void SaveGold(int slotId, int goldAmount)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("slot_id", slotId);
        postData.Add("gold_amount", goldAmount);

        // Sent with no response handler.
        MessageHub.inst.GetPortByAction("player:saveGold").SendRequest(postData, null, true);
    }

    public void DrawGold(bool showCollectEffect = true, Action callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);

        MessageHub.inst.GetPortByAction("player:drawGold").SendRequest(postData, (arg1, arg2) => {

            // On success the coin effect plays unless turned off, then the callback runs.
            if (arg1)
            {
                if(showCollectEffect)
                {
                    this.ShowCoinCollectEffect();
                }

                if (callback != null)
                {
                    callback();
                }
            }

        }, true);

    }

    public void ShowCoinCollectEffect()
    {
        RewardsCollectionAnimator.Instance.CollectCoins();
    }

    public IEnumerator ShowCoinCollectEffect(GameObject go, Transform gt, int coinCount = 15)
    {
        Vector3 beginPos = new Vector3(0, 0, -1);
        Vector3 endPos = new Vector3(gt.localPosition.x - xPositionOffset, gt.localPosition.y, gt.localPosition.z);

        int count = coinCount;
        float shift = (count - 1) * this.angle / 2f;

        var direction = endPos - beginPos;
        
        timeInterval = 0f;

        for (int i = 0; i < count; i++)
        {
            // Coins alternate sides at widening angles. With angle 10: coin 0 at -5, coin 1 at +5,
            // coin 2 at -15, coin 3 at +15, coin 4 at -25.
            float shift1 = ((i / 2) * this.angle);
            float shiftAngle1;
            if (i % 2 == 0)
            {
                shiftAngle1 = -(this.angle / 2f + shift1);
            }
            else
            {
                shiftAngle1 = this.angle / 2f + shift1;
            }

            
            // Rotation is about the z axis only, so the fan stays in the UI plane.
            _offsetMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, shiftAngle1), Vector3.one);

            Vector3 finalDir = _offsetMatrix.MultiplyVector(direction);

            Shoot(beginPos, finalDir, go, gt, i);

            // Waits grow as 0.01, 0.02, 0.03 seconds, so 15 coins wait 1.2 seconds in all.
            this.timeInterval += 0.01f;

            yield return new WaitForSeconds(this.timeInterval);
        }
    }
    private void Shoot(Vector3 beginPos, Vector3 finalDir, GameObject go, Transform gt, int index)
    {
        GameObject effect = Utils.DuplicateGOB(go);

        effect.transform.localScale = new Vector3(this.animScale, this.animScale, this.animScale);
        effect.transform.localPosition = beginPos;
        effect.name = "Shoot" + index;

        Vector3 endPos = new Vector3(gt.localPosition.x - xPositionOffset, gt.localPosition.y, gt.localPosition.z);

        // Each coin adds its own Shooter to the target's object; onFinished destroys both the copy
        // and that Shooter.
        Shooter st = gt.gameObject.AddComponent<Shooter>();

        Shooter.ShooterPara param = new Shooter.ShooterPara();
        param.go = effect;
        param.begin = beginPos;
        param.end = endPos;
        param.initspeed = finalDir.normalized;
        param.onFinished = () =>
        {
            var temp = effect;

            GameObject.Destroy(temp);

            GameObject.Destroy(st);
        };
        param.absorbBaseSpeed = absorbBaseSpeedBCR;
        param.absorbAcceleration = absorbAccelerationBCR;
        param.speedFactor = speedFactorBCR;
        param.reductionTime = reductionTimeBCR;

        st.Shoot(param, 0f);

        // The sound plays once per coin.
        AudioManager.Instance.PlaySound("sfx_city_vault_withdraw", false);
    }
}

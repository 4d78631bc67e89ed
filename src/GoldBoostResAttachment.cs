/*
 * Shows the gold cost to finish a countdown on a city touch-circle button and recounts it every
 * second. When remainTime is positive, SeedData subscribes to the Oscillator's per-second event.
 * Each tick lowers remainTime by one and recomputes the cost. The cost turns red when the player's
 * currency is short. At a cost of 0 the component disables itself, and its OnDisable then
 * unsubscribes.
 */
using UnityEngine;

public class GoldBoostResAttachment:CityTouchCircleBtnAttachment{
    public class GBRAData : CityTouchCircleBtnAttachment.AttachmentData{
        public string content;
        public int remainTime;
	}
    public UILabel header;
    int remainTime = 0;

    public override void SeedData(CityTouchCircleBtnAttachment.AttachmentData ad){
        GBRAData data = ad as GBRAData;
        if(data != null){
            header.text = data.content;
		}
        // A positive remainTime replaces the header text at once with the cost.
        remainTime = data.remainTime;
        if(remainTime > 0){
            RefreshTime();
            AddEventHandler();
        }
    }

    void OnDisable(){
        // The availability checks skip unsubscribing while the engine or the Oscillator is
        // unavailable.
        if(GameEngine.IsAvailable)
            RemoveEventHandler();
    }

    void AddEventHandler(){
        Oscillator.Instance.secondEvent += OnSeconde;
	}

    void OnSeconde(int time){
        remainTime--;
        RefreshTime();
	}

    void RefreshTime(){
        // The cost comes from ItemBag.CalculateCost for the remaining seconds and is wrapped in
        // NGUI color tags, switching to red when the player cannot afford it.
        int goldCnt = ItemBag.CalculateCost(remainTime, 0);
        string content = "[fdf691]" + goldCnt.ToString() + "[-]";
		if(PlayerData.inst.hostPlayer.Currency < goldCnt){
            content = "[ff0000]" + goldCnt.ToString() + "[-]";
		}
        header.text = content;
        if(goldCnt == 0){
            this.enabled = false;
		}
	}

    void RemoveEventHandler(){
        if (Oscillator.IsAvailable)
        {
            
            Oscillator.Instance.secondEvent -= OnSeconde;
        }
    }
}

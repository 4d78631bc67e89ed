/*
 * Fills the fortress summary panel with state, durability, troop label and troop count, and shows
 * the remaining time while a timed job runs. SeedData stores the coordinate and record and draws
 * once. The first time, it also subscribes to the per-second Oscillator tick so UpdateData redraws
 * every second. Clear unsubscribes and resets the flag, so the next SeedData subscribes again.
 */
using UnityEngine;
public class AllianceFortressInfo : MonoBehaviour
{
    public Icon defaultGroup;
     public GameObject timeGroup;
     public UILabel remainTime;


    private Coordinate cor;
    /// <summary>
    /// Keeps the tick handler from being added twice, since the detail dialog calls SeedData on
    /// every refresh.
    /// </summary>
    private bool hasInited;

    DB.AllianceFortressData afd;
    public void SeedData(Coordinate location, DB.AllianceFortressData afd)
    {
        cor = location;
        this.afd = afd;
        UpdateData();
        if (!hasInited)
        {
            AddEventHandler();
        }
    }

    void UpdateData()
    {
        if(afd == null)
        {
            Debug.LogWarning("lack AllianceFortressData!!");return;
        }

        string stateString = PVPFortressBanner.GetStateString(afd.State);
        // Shows current over full durability, for example 750 of 1000 gives "750/1000".
        string durabilityString = AllianceBuildUtils.CalcCurrentFortressDurabilityByFortressId(afd.fortressId).ToString() + "/" + AllianceBuildUtils.GetFullDurability(afd.ConfigId).ToString();//剩余耐久
        string trooptype = GetTroopType(afd.State);
        string troopCountString = AllianceBuildUtils.GetCurrentTroopCount(afd).ToString() + "/" + AllianceBuildUtils.GetMaxTroopCount(afd).ToString();
        // With an empty troop list the count reads "0/0" whatever the computed values were.
        if (afd.Troops.Count == 0)
        {
            troopCountString = "0/0";
        }
        // Only building, repairing and demolishing show a countdown; every other state hides the
        // time group.
        switch (afd.State)
        {
            case "building":
            case "repairing":
            case "demolishing":
                {
                    timeGroup.SetActive(true);
                    var left = AllianceBuildUtils.GetBuildingJobLeftTime(afd);
                    remainTime.text = Utils.FormatTime(left, true, false);
                }
                break;
            default:
                {
                    timeGroup.SetActive(false);
                }
                break;
        }
        //default
        defaultGroup.SetData(null, stateString, durabilityString, trooptype, troopCountString);
    }

     public void Clear()
     {
         RemoveEventHandler();
     }
 
     private void AddEventHandler()
     {
         hasInited = true;
         Oscillator.Instance.secondEvent += Process;
     }
 
     private void Process(int time)
     {
         UpdateData();
     }

     private void RemoveEventHandler()
     {
         hasInited = false;
         // Unsubscribing is skipped when Oscillator.IsAvailable is false, so Clear does not touch
         // a missing Oscillator instance.
         if (Oscillator.IsAvailable)
         {
             Oscillator.Instance.secondEvent -= Process;
         }
     }
     #region common
     /// <summary>
     /// Picks the troop-list label for the state; states not listed, such as unDefend, fall back to
     /// the generic troops label.
     /// </summary>
     public string GetTroopType(string state)
     {
         switch (state)
         {
             case "building":
                 return Utils.XLAT("alliance_fort_constructing_troops");
             case "defending":
                 return Utils.XLAT("alliance_fort_garrisoned_troops");
             case "repairing":
                 return Utils.XLAT("alliance_fort_repairing_troops");
             case "demolishing":
                 return Utils.XLAT("alliance_fort_demolishing_troops");
             default:
                 return Utils.XLAT("alliance_fort_troops");
         }
     }
     #endregion
}

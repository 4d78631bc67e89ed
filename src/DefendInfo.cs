/*
 * Builds a collapsible list of defender rows under a name and amount header by cloning two hidden
 * row templates and stacking the clones downward. One template is for type rows and one for tier
 * rows. SeedData fills the header and spawns the rows. ToggleInfo shows or hides them and rotates
 * the marker. Reset returns every spawned clone and shows the templates again, and it must run
 * before SeedData is called a second time, because clones are tracked in one pool and SeedData
 * hides the templates it copies from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DefendInfo : MonoBehaviour {
    public GameObject content;
    public GameObject type;
    public GameObject tier;
    public UILabel name;
    public UILabel count;
    public UISprite togglemark;
    /// <summary>
    /// Every clone spawned by SeedData, kept so Reset can return them all.
    /// </summary>
    private List<GameObject> pool = new List<GameObject>();

    /// <summary>
    /// amount is the header count, type maps a type name to its count as a numeric string, and tier
    /// maps a type name to the ScoutBar entries listed under it.
    /// </summary>
    public class Data {
        public long amount;
        public Dictionary<string, string> type;
        public Dictionary<string, List<ScoutBar.Data>> tier;
    }

    /// <summary>
    /// Raised after each toggle that changes whether the content is shown.
    /// </summary>
    public event Action toggleDefendInfo;

    /// <summary>
    /// With both type and tier data, each type row is followed by its tier rows; with only one of
    /// them, the result is a flat list of that kind.
    /// </summary>
    public void SeedData(string name, Data d) {
        this.name.text = name;
        // A zero amount hides the count label instead of showing "0".
        if (d.amount == 0) {
            count.gameObject.SetActive (false);
        } else {
            count.gameObject.SetActive (true);
            this.count.text = d.amount.ToString ();
        }
        float contentHeight = 0;
        if (null != d.type) {
            float typeHeight = type.GetComponent<UIWidget> ().height;
            float tierHeight = tier.GetComponent<UIWidget> ().height;
            // Rows start at the template's top edge. Each row moves down by half its height, is
            // placed, then moves down by the other half, so rows touch without overlapping. With
            // the type template at y 100 and height 40, beginY is 120, the first row is centred at
            // 100 and the second at 60.
            float beginY = type.transform.localPosition.y + typeHeight / 2;
            contentHeight = beginY;
            if (null != d.tier) {
                foreach (var pair in d.tier) {
                    contentHeight -= typeHeight / 2;
                    var newType = PrefabManagerEx.Instance.Spawn (type, this.type.transform.parent);
                    pool.Add (newType);
                    newType.transform.localPosition = new Vector3 (type.transform.localPosition.x, contentHeight, type.transform.localPosition.z);

                    var localData = new TypeInfo.Data ();
                    localData.name = pair.Key;
                    // The count is read from d.type under the same key, so every tier key must be
                    // present in d.type with a value that long.Parse accepts.
                    localData.count = long.Parse (d.type [pair.Key]);
                    newType.GetComponent<TypeInfo> ().SeedData (localData);
                    contentHeight -= typeHeight / 2;
                    // Tier rows follow their type row: with tier height 30 and contentHeight at 80
                    // after the type row, the first tier is centred at 65 and the next at 50.
                    foreach (var data in pair.Value) {
                        contentHeight -= tierHeight / 2;
                        var newTier = PrefabManagerEx.Instance.Spawn (tier, this.tier.transform.parent);
                        pool.Add (newTier);
                        newTier.transform.localPosition = new Vector3 (tier.transform.localPosition.x, contentHeight, tier.transform.localPosition.z);

                        contentHeight -= tierHeight / 2;
                        var newScoutData = newTier.GetComponent<ScoutBar> ();
                        newScoutData.SeedData (data);
                    }
                }
            } else {
                // Without tier data, each type entry gets one row and its count is parsed from the
                // dictionary value.
                foreach (var pair in d.type) {
                    contentHeight -= typeHeight / 2;
                    var newType = PrefabManagerEx.Instance.Spawn (type, this.type.transform.parent);
                    pool.Add (newType);
                    newType.transform.localPosition = new Vector3 (type.transform.localPosition.x, contentHeight, type.transform.localPosition.z);

                    var localData = new TypeInfo.Data ();
                    localData.name = pair.Key;
                    localData.count = long.Parse (pair.Value);
                    newType.GetComponent<TypeInfo> ().SeedData (localData);
                    contentHeight -= typeHeight / 2;
                }
            }
        } else if (null != d.tier) {
            float tierHeight = tier.GetComponent<UIWidget> ().height;
            float beginY = tier.transform.localPosition.y + tierHeight / 2;
            contentHeight = beginY;

            foreach (var pair in d.tier) {
                foreach (var data in pair.Value) {
                    contentHeight -= tierHeight / 2;
                    var newTier = PrefabManagerEx.Instance.Spawn (tier, this.tier.transform.parent);
                    pool.Add (newTier);
                    newTier.transform.localPosition = new Vector3 (tier.transform.localPosition.x, contentHeight, tier.transform.localPosition.z);

                    contentHeight -= tierHeight / 2;
                    var newScoutData = newTier.GetComponent<ScoutBar> ();
                    newScoutData.SeedData (data);
                }
            }
        } else {
            // With neither type nor tier data there is nothing to expand, and a hidden marker also
            // makes ToggleInfo return at once.
            togglemark.gameObject.SetActive (false);
        }

        // The templates are hidden so only the spawned clones show, and the content starts
        // collapsed.
        if(null != type)
        {
            type.SetActive (false);
        }
        tier.SetActive (false);
        content.SetActive (false);
    }

    public void ToggleInfo() {
        // An inactive marker means SeedData found no rows to show.
        if (!togglemark.gameObject.activeSelf) {
            return;
        }

        content.SetActive (!content.activeSelf);
        // The marker rests at 0 degrees while collapsed and turns to 180 when expanded.
        this.togglemark.transform.localEulerAngles = (!content.activeSelf) ? Vector3.zero : new Vector3 (0, 0, 180);

        if (null != toggleDefendInfo) {
            toggleDefendInfo ();
        }
    }

    public void Reset() {
        foreach (var each in pool) {
            // Each clone is detached from its parent before being handed back to PrefabManagerEx.
            each.transform.parent = null;
            PrefabManagerEx.Instance.Destroy (each);
        }
        pool.Clear ();

        // Makes the templates, content and marker active again and puts the marker back at 0
        // degrees, undoing what SeedData hid before the next SeedData copies the templates.
        content.SetActive (true);
        if(null != type)
        {
            type.SetActive (true);
        }
        tier.SetActive (true);
        togglemark.gameObject.SetActive (true);
        togglemark.transform.localEulerAngles = Vector3.zero;
    }
}

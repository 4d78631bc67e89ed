/*
 * Defines an artifact row and a table that loads artifact rows through ConfigParse into lookups by
 * "id" string and by integer unique id. It also keeps a list of rows with non-empty ids, sorted
 * numerically by id. Row members turn raw columns into display data: localized name and
 * description, texture paths, parameter-substituted descriptions and the lifetime in seconds of
 * time-limited artifacts. GetArtifactByActiveEffect searches that sorted list, so it only sees
 * rows kept by BuildDB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;


public class ArtifactInfo
{
    public const string LIGHT_WAND_EFFECT = "light_wand";
    public const string DARK_WAND_EFFECT = "dark_wand";

    public int internalId;

    [Config(Name = "id")]
    public string id;
    [Config(Name = "position")]
    public int position;
    [Config(Name = "delete_type")]
    public string deleteType;
    [Config(Name = "delete_type_param_1")]
    public string deleteTypeParam;
    [Config(Name = "name")]
    public string name;
    [Config(Name = "icon")]
    public string icon;
    [Config(Name = "description")]
    public string description;

    [Config(Name = "active_effect")]
    public string activeEffect;
    [Config(Name = "active_effect_value_1")]
    public float activeEffectValue;
    [Config(Name = "active_effect_value_2")]
    public float activeEffectValue2;

    [Config(Name = "active_cd")]
    public int activeCdTime;

    [Config(Name = "gain_method_param_1")]
    public float gainMethodParam1;
    [Config(Name = "gain_method_param_2")]
    public float gainMethodParam2;
    [Config(Name = "gain_method_param_3")]
    public float gainMethodParam3;

    [Config(Name = "gain_method_description")]
    public string gainMethodDescription;


    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits benefits;

    public ArtifactInfo()
    { 
    }

    /// <summary>
    /// Gets the artifact benefits.
    /// </summary>
    /// <returns>The artifact benefits.</returns>
    public List<Benefits.BenefitValuePair> GetArtifactBenefits()
    {
        // Returns null rather than an empty list when no Benefits value was parsed, so callers
        // must check for null.
        if (benefits != null)
        {
            List<Benefits.BenefitValuePair> bl = benefits.GetBenefitsPairs();

            return bl;
        }
        else
        {
            return null;
        }
    }

    public string Name
    {
        get
        {
            return Utils.XLAT(name);
        }
    }

    public string Description
    {
        get
        {
            return Utils.XLAT(description);
        }
    }
  

    /// <summary>
    /// 神器图片
    /// </summary>
    /// <value>The image path.</value>
    public string ImagePath
    {
        get
        {
            return "Texture/Artifact/" + icon;
        }
    }

    public string NormalArtifactFramePath
    {
        get
        {
            return "Texture/Equipment/frame_equipment_5";
        }
    }

    public string TimeLimitedArtifactFramePath
    {
        get
        {
            return "Texture/Equipment/frame_equipment_3";
        }
    }

    public string TimeLimitedArtifactFrameIcon
    {
        get
        {
            return "frame_equipment_3";
        }
    }

    /// <summary>
    /// 获取特殊描述
    /// </summary>
    public string GetSpecialDescription(params object[] options)
    {

        // Each option becomes a positional key, so options (5, "fire") map "0" to "5" and "1" to
        // "fire"; a null option throws on ToString.
        Dictionary<string, string> para = new Dictionary<string, string>();
        if (options != null)
        {
            for (int i = 0; i < options.Length; ++i)
            {
                para.Add(i.ToString(), options[i].ToString());
            }

        }

        // A null description is replaced by an empty string before the lookup.
        return ScriptLocalization.GetWithPara(string.IsNullOrEmpty(description) ? string.Empty : description, para, true);
    }

    public string GainMethodDescription
    {
        get
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            // All three parameters are always supplied under keys "0" to "2". Float ToString uses
            // the current culture, so 1.5 can appear as "1,5" under a comma-decimal locale.
            para.Add("0", gainMethodParam1.ToString());
            para.Add("1", gainMethodParam2.ToString());
            para.Add("2", gainMethodParam3.ToString());
            return ScriptLocalization.GetWithPara(gainMethodDescription, para, true);


        }
    }

    public bool IsTimeLimitArtifact
    {
        get
        {
            // Only the exact, case-sensitive value "time" returns true; any other value, or null,
            // gives false.
            return deleteType == "time" ;
        }


    }

    public int ArtifactLimitTime
    {
        get
        {
            if (this.IsTimeLimitArtifact)
            {
                float deleteTypeValue = 0f;
                // deleteTypeParam is read as hours with the invariant culture, so "1.5" gives 1.5
                // * 3600 = 5400 seconds. An unparsable value leaves 0.
                float.TryParse(this.deleteTypeParam, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out deleteTypeValue);
                float value = deleteTypeValue * 60f * 60f;
                // The cast truncates toward zero, so fractions of a second are dropped; 0.0001
                // hours is 0.36 seconds and returns 0.
                return (int)value;
            }


            return 0;
        }

    }
}

public class ConfigArtifact
{

    private Dictionary<string, ArtifactInfo> datas;
    private Dictionary<int, ArtifactInfo> dicByUniqueId;

    private List<ArtifactInfo> artifactInfoList = new List<ArtifactInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ArtifactInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
        // Keeps non-null rows with a non-empty id. Each BuildDB call appends to the same list,
        // which is never emptied in this class.
        var e = datas.Values.GetEnumerator();

        while (e.MoveNext())
        {
            if (e.Current == null)
            {
                continue;
            }
            if (string.IsNullOrEmpty(e.Current.id))
            {
                continue;
            }

            artifactInfoList.Add(e.Current);
        }

        // Compares ids as integers, so "9" sorts before "10". An id that is not an integer makes
        // int.Parse throw FormatException and aborts BuildDB after the dictionaries are already
        // filled.
        artifactInfoList.Sort((a, b) => int.Parse(a.id).CompareTo(int.Parse(b.id)));
    }

    public List<ArtifactInfo> GetArtifactInfoList()
    {
        // Returns the internal list itself, so changes made by callers affect later lookups.
        return artifactInfoList;
    }

    public ArtifactInfo Get(int interalId)
    {
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }
        return null;
    }

    public ArtifactInfo Get(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    /// <summary>
    /// 通过激活效果获得神器
    /// </summary>
    /// <returns>The artifact by active effect.</returns>
    /// <param name="activeEffect">Active effect.</param>
    public ArtifactInfo GetArtifactByActiveEffect(string activeEffect)
    {
        // Returns the first match in numeric id order, so among duplicate effects the lowest id
        // wins; null when none match.
        return artifactInfoList.Find(x => x.activeEffect == activeEffect);
    }
}

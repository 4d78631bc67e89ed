/*
 * Keeps a lazily created singleton registry of A/B test conditions keyed by case name. Init builds
 * one condition per entry of a Hashtable: it looks up the condition type for the key in
 * conditionMap and constructs that type with the entry's value. Callers then ask IsTestRunning or
 * GetCondition<T>. Dispose empties the registry and drops the singleton, so the next Instance
 * access starts afresh.
 */
using System.Collections;
using System.Collections.Generic;

public class ABTestManager
{  
    static ABTestManager instance;
    public static ABTestManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new ABTestManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Holds one entry per case. A key with no mapped type is stored with a null condition, which
    /// IsTestRunning reports as not running.
    /// </summary>
    Dictionary<string, IABCondition> conditions = new Dictionary<string, IABCondition>();

    Dictionary<string, System.Type> conditionMap = new Dictionary<string, System.Type>()
    {
        {ABTestCase.IOS_GATEWAY, typeof(StringABCondtion)},
        {ABTestCase.CONFIG_SERVER, typeof(StringABCondtion)},
        {ABTestCase.PAYMENT_SERVER, typeof(StringABCondtion)},
        {ABTestCase.PASSPORT_SERVER, typeof(StringABCondtion)}
    };
    public void Init(Hashtable data)
    {
        if(data != null)
        {
            foreach(string key in data.Keys)
            {
                AddCondition(key, ParseCondition(key, data[key]));
            }
        }
    }

    public void Dispose()
    {
        conditions.Clear();
        instance = null; 
    }

    public void AddCondition(string aCase, IABCondition condition)
    {
        // First registration wins: a later Init or AddCondition for the same case is ignored.
        if(!conditions.ContainsKey(aCase))
        {
            conditions.Add(aCase, condition);
        }
    }

    public T GetCondition<T>(string aCase) where T : IABCondition
    {
        IABCondition condition;
        conditions.TryGetValue(aCase, out condition);
        // An unknown case leaves condition null, so the result is null.
        return ((T) condition);
    }

    public bool IsTestRunning(string aCase)
    {
        return GetCondition<IABCondition>(aCase) != null;
    }

    private IABCondition ParseCondition(string aCase, object source)
    {
        IABCondition condition = null;
        if (conditionMap.ContainsKey(aCase))
        {
            System.Type type = conditionMap[aCase];
            if (type != null)
            {
                // Calls the mapped type's one-argument constructor with the raw value, as
                // StringABCondtion(object) provides.
                condition = System.Activator.CreateInstance(type, source) as IABCondition;
            }
        }
        return condition;
    }
}

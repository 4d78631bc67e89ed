/*
 * Plain data holder for one account's type, ID, name, email and a Type string, plus IsSyn and
 * CTime, which sit in plain backing fields that start at false and 0.
 */
using UnityEngine;
using Funplus;

public class AccountInfo
{
	public FunplusAccountType AccountType { get; set; }
	public string AccountID { get; set; }
	public string AccountName { get; set; }
	public string AccountEmail { get; set; }
	public string Type { get; set; }
    
    private bool _isSyn;
    public bool IsSyn
    {
        get
        {
            return _isSyn;
        }
        set
        {
            _isSyn = value;
        }
    }

    private int _cTime = 0;
    public int CTime
    {
        get
        {
            return _cTime;
        }
        set
        {
            _cTime = value;
        }
    }
    
};

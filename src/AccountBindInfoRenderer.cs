/*
 * Shows one linked-account row by writing the type and id labels that AccountDialog fills through
 * SetAccount.
 */
using UnityEngine;
using Funplus;
using I2.Loc;
public class AccountBindInfoRenderer : MonoBehaviour
{
    public UILabel m_AccountType;
    public UILabel m_AccountId;


    public void SetAccount(string type, string id)
    {
        m_AccountType.text = type;
        m_AccountId.text = id;
    }
}

/*
 * Username entry dialog: OK queues a set-username request with the label text, and the reply runs
 * the stored finish callback, destroys the dialog and adds a UserNameEntered command.
 */
using UnityEngine;
using System.Collections;

public class NameEntryDlg : MonoBehaviour
{
    public UILabel mUserName;
    
    System.Action _onFinished;

    public void Show(System.Action onFinished)
    {
        _onFinished = onFinished;
    }

    public void OnOkPressed()
    {
        Hashtable data = new Hashtable();
        data.Add("username", mUserName.text);

        NetApi.inst.Enqueue("Player:setMyUsername", data, SetUserNameCallback);
    }

    public void SetUserNameCallback(Hashtable json, Hashtable sendParams)
    {
        _onFinished();
        Destroy(gameObject);
        GameDataManager.inst.AddCommand("UserNameEntered", Utils.Hash( "AAA", "BBB"));
    }
}

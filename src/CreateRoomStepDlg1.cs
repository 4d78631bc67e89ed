/*
 * First step of room creation: the player types a name and picks private or public, and Next
 * passes both to CreateRoomStepDlg2. Each edit marks the name for checking, and Update runs
 * CheckName once MIN_CHECK_TIME seconds have passed since the previous check. A check first tests
 * the UTF-8 byte length and then asks the server. Next stays disabled until the server accepts the
 * current name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using UI;

public class CreateRoomStepDlg1 : MonoBehaviour {
	[System.Serializable]
	public class Panel {
		public UIInput input;
		public Transform roomNameCheckCorrect;
		public Transform roomNameCheckIncorrect;
		public Transform roonNameChecking;
		public Transform roomPrivate;
		public Transform roomPublic;
		public UIButton BT_Next;
		public UILabel nameLabelCount;

		public CreateRoomStepDlg2 createDlg2;
	}

	[SerializeField]
	public Panel panel;

    #region Property
	/// <summary>
	/// The setter shows one of the correct or incorrect marks; CheckName sets those marks directly
	/// without this field.
	/// </summary>
	private bool _isCheckCorrect = false;
	public bool isCheckCorrect{
		get{return _isCheckCorrect;}
		set{
			_isCheckCorrect = value;
			panel.roomNameCheckCorrect.gameObject.SetActive(_isCheckCorrect);
			panel.roomNameCheckIncorrect.gameObject.SetActive(!_isCheckCorrect);
		}
	}

	private bool _isPrivate = false;

	public bool isPrivate{
		get{return _isPrivate;}
		set{ 
			_isPrivate = value;
			panel.roomPrivate.gameObject.SetActive(_isPrivate);
			panel.roomPublic.gameObject.SetActive(!_isPrivate);
		}
	}
    #endregion

    #region Response
	public void OnRoomPrivateClick(){
		isPrivate = true;
	}
	public void OnRoomPublicClick(){
		isPrivate = false;
	}

	public void OnNextButtonClick(){
        panel.createDlg2.Show(panel.input.value, isPrivate);
		this.Hide ();
	}
    
    public void OnCloseButtonClick()
    {
        UI.UIManager.inst.CloseAllPopup();
    }

    private const float MIN_CHECK_TIME = 3f;
    private bool needCheck = false;
    private float lastCheckTime;

    /// <summary>
    /// Only flags the name and shows the checking state; the check itself waits for Update.
    /// </summary>
    public void OnRoomValueChanged()
    {
        needCheck = true;
        panel.roomNameCheckCorrect.gameObject.SetActive(false);
        panel.roomNameCheckIncorrect.gameObject.SetActive(false);
        panel.roonNameChecking.gameObject.SetActive(true);
        panel.BT_Next.isEnabled = false;
    }

    private void CheckName()
    {
        lastCheckTime = Time.time;
        needCheck = false;
        panel.BT_Next.isEnabled = false;
        panel.roomNameCheckCorrect.gameObject.SetActive(false);
        panel.roomNameCheckIncorrect.gameObject.SetActive(false);
        panel.roonNameChecking.gameObject.SetActive(true);

        // Length is counted in UTF-8 bytes and must be 3 to 16. "ab" is 2 bytes and fails; six CJK
        // characters at three bytes each come to 18 and also fail.
        byte[] buffer = Encoding.UTF8.GetBytes(panel.input.value);

        panel.nameLabelCount.text = string.Format("{0}/16", buffer.Length);
        if (buffer.Length < 3 || buffer.Length > 16)
        {
            panel.roomNameCheckIncorrect.gameObject.SetActive(true);
            panel.roomNameCheckCorrect.gameObject.SetActive(false);
            panel.roonNameChecking.gameObject.SetActive(false);

            panel.BT_Next.isEnabled = false;
            return;
        }

        // If the name was edited while this request was pending, needCheck is set again. The reply
        // then starts a new check at once instead of showing a result for a stale name.
        MessageHub.inst.GetPortByAction("Chat:checkRoomName").SendLoader(Utils.Hash("name", panel.input.value), (result, orgSrc) =>
        {
            if (result)
            {
                System.Collections.Hashtable ret = orgSrc as System.Collections.Hashtable;
                if ((bool)ret["ret"])
                {
                    if (needCheck)
                    {
                        CheckName();
                    }
                    else
                    {
                        panel.roomNameCheckIncorrect.gameObject.SetActive(false);
                        panel.roomNameCheckCorrect.gameObject.SetActive(true);
                        panel.roonNameChecking.gameObject.SetActive(false);

                        panel.BT_Next.isEnabled = true;
                    }

                    return;
                }

            }

            // A failed request and a false ret both end here as an incorrect name.
            panel.roomNameCheckIncorrect.gameObject.SetActive(true);
            panel.roomNameCheckCorrect.gameObject.SetActive(false);
            panel.roonNameChecking.gameObject.SetActive(false);

            panel.BT_Next.isEnabled = false;
            return;
        });
    }

    public void Update()
    {
        // lastCheckTime is set when a check starts, so this waits three seconds after the previous
        // check, not after the last keystroke.
        if (needCheck && (Time.time - lastCheckTime > MIN_CHECK_TIME))
        {
            CheckName();
        }
    }

    #endregion

    #region Interface
	public void Show(){
		this.gameObject.SetActive (true);
		panel.input.value = string.Empty;
		isPrivate = false;
        isCheckCorrect = false;

        // Checking the just-cleared input fails the length test locally, leaving the incorrect
        // mark and 0/16.
        CheckName();

        panel.BT_Next.isEnabled = false;
        byte[] buffer = Encoding.UTF8.GetBytes(panel.input.value);
        panel.nameLabelCount.text = string.Format("{0}/16", buffer.Length);
	}
	public void Hide(){
		this.gameObject.SetActive (false);
	}
    #endregion
   
}

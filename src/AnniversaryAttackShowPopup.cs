/*
 * Shows a popup that plays an attack show and displays its render texture. OnOpen starts
 * AttackShowManager with the passed parameters and subscribes so the texture appears when the show
 * begins. OnClose unsubscribes and terminates the manager.
 */
using UnityEngine;
using UI;

public class AnniversaryAttackShowPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public AttackShowPara para;
    }

    public UITexture tex;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        // OnOpen assumes orgParam is a Parameter. Any other type makes param null, and reading
        // para then throws.
        AttackShowManager.Instance.Startup(param.para);
        // The texture stays hidden until the manager raises onAttackShowBegin. Only then does
        // ShowRenderTexture activate it.
        AttackShowManager.Instance.onAttackShowBegin += ShowRenderTexture;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // The handler is removed before Terminate, so it cannot fire on a popup that is closing.
        AttackShowManager.Instance.onAttackShowBegin -= ShowRenderTexture;
        AttackShowManager.Instance.Terminate();
    }

    public void OnCloseButtonClicked()
    {
        UIManager.inst.CloseTopPopup(null);
        // The popup is closed first, and the running show coroutine is stopped afterwards.
        AttackShowManager.Instance.StopAttackShowCoroutine();
    }

    private void ShowRenderTexture()
    {
        tex.gameObject.SetActive(true);
    }
}

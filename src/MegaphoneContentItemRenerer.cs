/*
 * Shows one megaphone message as a line that scrolls right to left inside a clipped panel for a
 * configured number of seconds. SetData fills the labels, sizes the clip region, measures the
 * content, starts scrolling and subscribes Process to Oscillator's secondEvent. When the lifetime
 * runs out or OnCloseHandler is called, the tween stops, the handler is removed and OnFinish
 * receives this item.
 */
using System;
using UnityEngine;

/// <summary>
///  Item of morquee.
/// </summary>
public class MegaphoneContentItemRenerer : MonoBehaviour
{
	public UILabel userName;
	public UILabel content;
	public UIPanel panel;
	public UISprite bg;

	public Action<MegaphoneContentItemRenerer> OnFinish;
	public Vector3 startPos = new Vector3(660.0f, 0.0f, 0.0f);
	private int lifeTime = 20;
	private int duration = 10;

	private Vector2 ContentSize = Vector2.zero;

    private void AddEventHandler() {
        Oscillator.Instance.secondEvent += Process;
    }

    private void RemoveEventHandler() {
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= Process;
    }

    /// <summary>
    /// Process the specified time. (per second)
    /// </summary>
    private void Process(int time) {
        lifeTime--;
        if (lifeTime <= 0) {
            RemoveEventHandler();
            FadeOut();
        }
    }

    /// <summary>
    /// The scale is reset to one only when a listener is set, after the listener has run.
    /// </summary>
    private void OnFinishHandler()
    {
        RemoveEventHandler();
        if (OnFinish != null)
        {
            OnFinish(this);
            this.gameObject.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Resets the scrollview.
    /// </summary>
    private void ResetScrollView()
    {
        Vector4 region = panel.baseClipRegion;
		// The clip width is bg.width minus 180 minus the name width, centred at half of that with
		// integer division. For example, bg 800 and a name of 120 give width 500 at x 250.
		int deltaWidth = bg.width - 180;
        deltaWidth -= userName.width;
		region.z = deltaWidth;
		region.x = deltaWidth / 2;

        panel.baseClipRegion = region;
    }

	public void SetData(MegaphoneContent data)
    {
		userName.text = data.UserName + " : ";

		ResetScrollView();
		content.text = data.Content;

		// Measured after the new text is set, and MoveContent compares this width with the clip
		// width.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(content.transform, true);
        ContentSize.x = bounds.size.x;
        ContentSize.y = bounds.size.y;

		GameConfigInfo first = ConfigManager.inst.DB_GameConfig.GetData("megaphone_duration");
		if (first != null)
			lifeTime = first.ValueInt;
		else
			lifeTime = 20;

		MoveContent();
		AddEventHandler();
    }

	public void OnCloseHandler()
	{
		FadeOut();
	}

	private void FadeOut()
	{
		iTween.Stop(content.gameObject);
		OnFinishHandler();
	}

    private void OnCompleteHandler()
    {
        MoveContent();
    }

	/// <summary>
	/// Content wider than the clip starts at the clip's right edge and tweens linearly over
	/// duration seconds to startPos.x minus its width. OnCompleteHandler restarts the move, so it
	/// loops until FadeOut stops the tween. Narrower content is simply placed at startPos.x.
	/// </summary>
	public void MoveContent(){
        if(ContentSize.x> panel.baseClipRegion.z){
			Vector3 temp = startPos;
			temp.x = panel.baseClipRegion.z;
            content.transform.localPosition = temp;
			temp.x = startPos.x - ContentSize.x;
            iTween.MoveTo(content.gameObject, iTween.Hash("x", temp.x, "time", duration, "easetype", "Linear", "isLocal", true,"oncompletetarget",this.gameObject,"oncomplete","OnCompleteHandler"));
        }else{
			Vector3 temp = content.transform.localPosition;
			temp.x = startPos.x;
            content.transform.localPosition = temp;
        }
    }
}

/*
 * One clickable emoji cell. ShowEmoji stores the id and creates the render on the first call,
 * reusing it afterwards. A click sends the stored id to EmojiManager.InputEmoji.
 */
using UnityEngine;

public class EmojiPanelContainer : MonoBehaviour {
	EmojiRender emoji;

	public string emojiID;
	public void OnClick(){
		if(!string.IsNullOrEmpty(emojiID)){
			EmojiManager.Instance.InputEmoji(emojiID);
		}
	}

	public void ShowEmoji(Emoji element, float cellWidth, float cellHeight){
		emojiID = element.id;
		if(emoji == null){
			emoji = EmojiManager.Instance.CreateRender(element.id, this.gameObject);
		}
		emoji.Show(element, default(Vector3), new Vector2(cellWidth, cellHeight));
	}
}

/*
 * Concrete emoji renderer that shows its object, optionally moves and resizes its UITexture, fills
 * that texture from the emoji's param through BuilderFactory, and draws it one depth above the
 * parent widget. Emoji holds the id, type and param, and its type picks the render prefab.
 */
using UnityEngine;

public class BaseEmojiRender : EmojiRender {
	public UITexture emoji;

    public override void Show(Emoji element, Vector3 position = default(Vector3), Vector2 size = default(Vector2)){
        gameObject.SetActive(true);
        // A default (zero) position or size means the current one is kept.
        if(position != default(Vector3)){
            transform.localPosition = position;
        }
        if(size != default(Vector2)){
            emoji.width = (int)size.x;
            emoji.height = (int)size.y;
        }
		BuilderFactory.Instance.HandyBuild(emoji, element.param, null, true,false,string.Empty);

		// The parent must carry a UIWidget; the depth is taken from it on every Show.
		emoji.depth = transform.parent.GetComponent<UIWidget>().depth + 1;
    }

    public override void Hide(){
        gameObject.SetActive(false);
    }
}

public class Emoji{
	public string id;
	public int type;
	public string param;

	public string GetRenderPath(){
		return "Prefabs/Emoji/EmojiRender" + type;
	}
}

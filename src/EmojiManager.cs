/*
 * Lazily built singleton that owns the emoji table, the per-user favourites and the layout that
 * turns "#NNN" tokens in a UILabel into inline emoji renders. On first access, Init fills the
 * table with ids "#000" upward, up to the configured count (200 by default), all of type 0 and
 * each pointing to a texture with the same id. A pick in the popup goes to InputEmoji, which
 * forwards the id to the callback set by ShowEmojiInput and adds it to the front of the
 * favourites. The favourites are saved as a ";"-joined string per user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//需要管理的有：表情列表，表情分组顺序，最近使用的表情显示
public class EmojiManager{
	const string LOCAL_STORE_KEY = "Emoji_Fav_Store";
	/// <summary>
	/// Only this many favourites are saved, although the in-memory list can grow past it within a
	/// session.
	/// </summary>
	const int FAV_MAX_COUNT = 56;
	static EmojiManager instance;
	public static EmojiManager Instance{
		get{
			if(instance == null){
				instance = new EmojiManager();
				instance.Init();
			}
			return instance;
		}
	}
	int EMOJI_COUNT = 200;
	
	private Dictionary<string, Emoji> emojiMap = new Dictionary<string, Emoji>();
	public void Init(){
		//设置表情列表
		int count = EMOJI_COUNT;
		// The "emoji_count" config value, when present, overrides the default count.
		GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData("emoji_count");
		if(info != null){
			count = info.ValueInt;
		}
		for (int i = 0; i < count; i++) {
			// The "d3" format pads to three digits, so i = 7 gives "#007" and a texture path
			// ending in "#007".
			emojiMap.Add("#"+ i.ToString("d3"),new Emoji {id = "#"+ i.ToString("d3"),type = 0,param = "Texture/Emoji/#" + i.ToString("d3")});
		}
	}
	private Dictionary<int, List<Emoji>> emojiListByGroup; //分类后的表情列表
	/// <summary>
	/// 获取分段的表情列表
	/// </summary>
	/// <returns></returns>
	public Dictionary<int, List<Emoji>> GetEmojiList(){
		// Built once and cached; this holds because the table is only filled by the single Init
		// call.
		if(emojiListByGroup == null){
			emojiListByGroup = new Dictionary<int, List<Emoji>>();
			System.Collections.IEnumerator ie = emojiMap.Values.GetEnumerator();
			while(ie.MoveNext()){
				var element = ie.Current as Emoji;
				if(!emojiListByGroup.ContainsKey(element.type)){
					emojiListByGroup.Add(element.type, new List<Emoji>());
				}
				emojiListByGroup[element.type].Add(element);
	 		}
		}
		return emojiListByGroup;
	}
	/// <summary>
	/// 获取指定的分组表情列表
	/// </summary>
	/// <returns></returns>
	public List<Emoji> GetEmojiListByGroup(int group){
		if(GetEmojiList().ContainsKey(group)){
			return GetEmojiList()[group];
		}else{
			return new List<Emoji>();
		}
	}
	private List<Emoji> favorEmojiList; //表情排序--因为涉及到表情弹出顺序和最近使用问题，需要将根据某种规则排列
	public List<Emoji> GetFavorEmojiList(){
		// Loaded from storage on first use only. Ids that are not in the table are skipped, and
		// this includes the empty piece left by the trailing ";".
		if(favorEmojiList == null){
			favorEmojiList = new List<Emoji>();
			var favorString = PlayerPrefsEx.GetStringByUid(LOCAL_STORE_KEY);
			if(!string.IsNullOrEmpty(favorString)){
				var splitResult = favorString.Split(';');
				for (int i = 0; i < splitResult.Length; i++) {
					if(emojiMap.ContainsKey(splitResult[i])){
						favorEmojiList.Add(emojiMap[splitResult[i]]);
					}
				}
			}
		}
		return favorEmojiList;
	}

#region support method
	public bool IsEmoji(string emojiID){
		return emojiMap.ContainsKey(emojiID);
	}
	public Emoji GetEmojiByID(string emojiID){
		// Throws for an unknown id; callers check IsEmoji first.
		return emojiMap[emojiID];
	}
	public Action<string> OnEmojiInput;
	/// <summary>
	/// 提供外部调用的显示表情选择界面的方法
	/// </summary>
	public void ShowEmojiInput(Action<string> emojiInputCallBack){
		// Only one callback is held, so a new call replaces the previous one.
		OnEmojiInput = emojiInputCallBack;
		UI.UIManager.inst.OpenPopup(EmojiInputPopup.POPUP_TYPE, null);
	}
	/// <summary>
	/// 处理表情标签
	/// </summary>
	/// <param name="uiLabel">UILabel.</param>
	public void ProcessEmojiLabel(UILabel uiLabel){
		// Removes renders from an earlier pass so that reprocessing a label does not stack emojis.
		Reset(uiLabel);
		//处理text
		if(!uiLabel.text.Contains("#")){
			return;
		}
		//添加表情父控件
		var emojiParent = NGUITools.AddWidget<UIWidget>(uiLabel.gameObject);
		emojiParent.depth = uiLabel.depth + 1;
		emojiParent.name = "EmojiParent";
		// 处理原始内容
		uiLabel.alignment = NGUIText.Alignment.Left;
		uiLabel.pivot = UIWidget.Pivot.TopLeft;
		// This primes NGUIText with the label's font settings, which the GetGlyphWidth calls below
		// depend on.
		uiLabel.UpdateNGUIText();
		var size = uiLabel.fontSize;
		float mLineWidth = uiLabel.width;
		float mLineHeight = uiLabel.fontSize + uiLabel.effectiveSpacingY;
		float mSpacingX = uiLabel.effectiveSpacingX;
		var labelText = uiLabel.processedText;
		uiLabel.UpdateNGUIText();
		System.Text.StringBuilder finalText = new System.Text.StringBuilder();
		int numOfLine = 0;
		var regionWidth = mLineWidth;
		// regionWidth is the space left on the current line; numOfLine counts output lines, and
		// both drive the emoji positions.
		for (int i = 0; i < labelText.Length; i++) {
			char c = labelText[i];
			if(c == '#'){
				// On success i has been moved to the token's last digit, so the loop continues
				// past it. On failure the "#" falls through as an ordinary character.
				if(ParseEmoji(ref labelText, ref regionWidth, ref numOfLine, ref i, ref finalText, mLineWidth, mLineHeight, mSpacingX, emojiParent.gameObject)){
					continue;
				}
			}else if(c == '\n'){
				numOfLine++;
				regionWidth = mLineWidth;
			}
			//处理换行
			float width = NGUIText.GetGlyphWidth(c, 0) + mSpacingX;
			// Inserts a wrap before a glyph that no longer fits, so that the line count matches
			// the emoji positions.
			if(regionWidth - width < 0){
				finalText.Append('\n');
				numOfLine++;
				regionWidth = mLineWidth;
			}
			//添加非表情字符
			finalText.Append(c);
			regionWidth -= width;
		}
		uiLabel.text = finalText.ToString();
	}

	public void Reset(UILabel uiLabel){
		var emojiParent = uiLabel.transform.FindChild("EmojiParent");
		if(emojiParent != null){
			NGUITools.Destroy(emojiParent.gameObject);
		}
	}
	public void InputEmoji(string emoji){
		if(OnEmojiInput != null){
			OnEmojiInput(emoji);
		}
		// Picking an emoji also records it as a favourite.
		AddToFav(emoji); 
	}
	public EmojiRender CreateRender(string id, GameObject parent){
		var path = emojiMap[id].GetRenderPath();
		// The prefab path comes from the emoji's type, for example "Prefabs/Emoji/EmojiRender0"
		// for type 0.
		var emojiRenderObj = NGUITools.AddChild(parent, AssetManager.Instance.HandyLoad(path, null) as GameObject);
		var render = emojiRenderObj.GetComponent<EmojiRender>();
		return render;
	}
	public void AddToFav(string id){
		// Ids that are unknown or already favoured leave both the list and the storage unchanged.
		if(emojiMap.ContainsKey(id) && !GetFavorEmojiList().Contains(emojiMap[id])){
			GetFavorEmojiList().Insert(0, emojiMap[id]);
			string latestFav = string.Empty;
			// With 60 favourites in memory only the newest 56 are written, each followed by ";".
			for (int i = 0, max = Mathf.Min(FAV_MAX_COUNT, favorEmojiList.Count); i < max; i++) {
				latestFav = latestFav + favorEmojiList[i].id + ";";
			}
			PlayerPrefsEx.SetStringByUid(LOCAL_STORE_KEY, latestFav);
		}
	}
	private bool ParseEmoji(ref string text, ref float regionWidth, ref int numOfLine, ref int offset, ref System.Text.StringBuilder sb, float mLineWidth, float mLineHeight, float mSpacingX, GameObject parent){
		var mOffset = offset;
		//查找表情字符结尾
		int lastIndex = GetLastNumberIndex(text, mOffset);
		if(lastIndex >= 0){
			//得到表情字符数组
			var emojiID = text.Substring(mOffset, lastIndex - mOffset + 1);
			//判断是否是表情
			if (IsEmoji(emojiID)) {
				// The placeholder unit is one space glyph plus spacing; if the font reports about
				// zero width, a full line height is used instead.
				float width = NGUIText.GetGlyphWidth(32, 0) + mSpacingX;
				if (width < 0.01f)
					width = mLineHeight + mSpacingX;
				//计算占位符数量
				int count = CalcuNumOfPlaceholder(mLineHeight, width);
				//根据占位符数量计算宽度
				var placeholderWidth = count * width;
				//处理换行
				if (regionWidth - placeholderWidth < 0){
					sb.Append('\n');
					numOfLine++;
					regionWidth = mLineWidth;
				}
				//添加表情标签
				//注意：输出的位移为从行首开始定位，所以每次进行偏移的时候需要考虑偏移量，行首处偏移量为mLineWidth
				Vector3 pos = CalculateEmojiPos(mLineWidth - regionWidth + placeholderWidth / 2f, numOfLine, mLineHeight);
				AddEmoji(parent, pos, emojiID, mLineHeight, mLineHeight);
				//起始添加空白符占位
				sb.Append(' ', count);
				//修改值域宽度
				regionWidth = regionWidth - placeholderWidth;
				//修正位置
				offset = offset + (lastIndex - mOffset);
				return true;
			}
		}
		return false;
	}
	//得到表情字符的结尾数组
	private int GetLastNumberIndex(string str, int start){
		int index = -1;
		for (int i = start + 1; i < str.Length; i++ ) {
			if(char.IsDigit(str[i])){
				index = i;
			}else{
				break;
			}
		}
		return index;
	}
	//计算占位符数量
	private int CalcuNumOfPlaceholder(float mLineHeight, float width){
		// A non-positive width falls back to 4 placeholders.
		int count = width > 0 ? Mathf.CeilToInt(mLineHeight / width) : 4;
		return count;
	}
	//计算表情相对父容器的位置
	private Vector3 CalculateEmojiPos(float x, float y, float mLineHeight){
		float realHeight = (y + 0.5f)* mLineHeight;
		return new Vector3(x, -realHeight, 0);
	}
	//添加表情
	private void AddEmoji(GameObject parent, Vector3 pos, string emojiID, float width, float height){
		EmojiRender render = EmojiManager.Instance.CreateRender(emojiID, parent);
		// The emoji is drawn square at the line height and scaled up by 20%, so it slightly
		// overflows its slot.
		render.Show(EmojiManager.Instance.GetEmojiByID(emojiID), pos, new Vector2(width * 1.2f, height * 1.2f));//表情宽度放大20%
	}
#endregion
}

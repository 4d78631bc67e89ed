/*
 * Draws experience progress across a level-up with four stacked sliders, choosing which are active
 * from the old and new level and fill. The label shows the new experience over the new level's
 * maximum. Both fills are ratios clamped to 0..1.
 */
using UnityEngine;

public class LevelUpSliderComponent : ComponentRenderBase {
	[SerializeField]private UISlider _Forground1;
	[SerializeField]private UISlider _Forground2;
	[SerializeField]private UISlider _Forground3;
	[SerializeField]private UISlider _Forground4;

	[SerializeField]private UILabel _ExpLabel;

	public override void Init()
	{
		base.Init();

		LevelUpSliderComponentData sliderData = data as LevelUpSliderComponentData;
		if(sliderData == null)
			return;

		// Max level skips all experience math: only the first slider is shown, completely full,
		// beside a localized label.
		if(sliderData.IsMaxLevel)
		{
			_ExpLabel.text = Utils.XLAT("id_uppercase_maxed");
			NGUITools.SetActive(_Forground1.gameObject,true);
			NGUITools.SetActive(_Forground2.gameObject,false);
			NGUITools.SetActive(_Forground3.gameObject,false);
			NGUITools.SetActive(_Forground4.gameObject,false);

			_Forground1.value = 1;
			return;
		}
		
		// The early return leaves the label and sliders as they were, which also keeps the
		// divisions below from dividing by zero.
		if(sliderData.CurLevelExpMax <= 0 || sliderData.NewLevelExpMax <= 0)
		{
			D.error("the exp denominator is equal or little than 0");
			return;
		}

		_ExpLabel.text = string.Format("{0}/{1}",sliderData.NewExp,sliderData.NewLevelExpMax);

		int curLevel = sliderData.CurLevel;
		int newLevel = sliderData.NewLevel;

		// Example: CurExp 30 of 100 gives 0.3 and NewExp 80 of 100 gives 0.8; values above the
		// maximum clamp to 1.
		float curValue = (float)sliderData.CurExp / (float)sliderData.CurLevelExpMax;
		curValue = Mathf.Clamp01(curValue);
		
		float newValue = (float)sliderData.NewExp / (float)sliderData.NewLevelExpMax;
		newValue = Mathf.Clamp01(newValue);

		// On the same level, slider 1 holds the old fill and slider 2 the new fill, for example
		// 0.3 and 0.8.
		if(curLevel == newLevel)
		{
			NGUITools.SetActive(_Forground1.gameObject,true);
			NGUITools.SetActive(_Forground2.gameObject,true);
			NGUITools.SetActive(_Forground3.gameObject,false);
			NGUITools.SetActive(_Forground4.gameObject,false);

			_Forground1.value = curValue;
			_Forground2.value = newValue;
		}
		else if(curLevel + 1 == newLevel && newValue < curValue)
		{
			NGUITools.SetActive(_Forground1.gameObject,false);
			NGUITools.SetActive(_Forground2.gameObject,true);
			NGUITools.SetActive(_Forground3.gameObject,true);
			NGUITools.SetActive(_Forground4.gameObject,true);
			
			_Forground2.value = newValue;
			_Forground3.value = curValue;
			_Forground4.value = 1;
		}
		else
		{
			NGUITools.SetActive(_Forground1.gameObject,false);
			NGUITools.SetActive(_Forground2.gameObject,true);
			NGUITools.SetActive(_Forground3.gameObject,false);
			NGUITools.SetActive(_Forground4.gameObject,true);
			
			_Forground2.value = newValue;
			_Forground4.value = 1;
		}


	}

	public override void Dispose()
	{
		base.Dispose();
	}
}

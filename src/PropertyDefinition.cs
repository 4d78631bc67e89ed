/*
 * Describes one benefit property and formats its numbers for display according to its format type.
 * The three Convert methods share the same value rules: Integer values are truncated and may get
 * thousands separators; Percent values use two-decimal percent format, with zero written as "0%".
 * Any other format yields an empty value string. They differ in whether a sign prefix and a color
 * tag pair are added. Subproperties are stored as internal ids and resolved through
 * ConfigManager's property table when first read.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropertyDefinition
{
	public enum FormatType
	{
		Invalid = 0,
		Integer = 1,// 整型（0.00）
		Percent = 2,// 百分比（百分之+0.00%）
		Seconds = 3,// 以秒单位计算出来的时间
		Boolean = 4,
	}

	private int _internalID;
	private string _id;
	private string _targetImage;
	private string _image;
	
	private FormatType _format;
	private bool _negative;
	/// <summary>
	/// 显示优先级
	/// </summary>
	private int _priority;
	
	private string _short_key;
	private string _category;

	/// <summary>
	/// Suffix appended to the localization key passed to the constructor, forming the key that Name
	/// looks up.
	/// </summary>
	static readonly string NameKey = "_name";
	private string _nameKey = string.Empty;

	/// <summary>
	/// Ids added through AddSubproperty; resolved into _subpropertyDefinitions only when
	/// Subproperties is read.
	/// </summary>
	private List<int> _subpropertyInternalIDs = new List<int>();
	private List<PropertyDefinition> _subpropertyDefinitions = new List<PropertyDefinition>();
	
	public PropertyDefinition(int internalID, string id,  FormatType format, string localizationKey, string targetImage, string image,
	                          bool negative, int priority, string shortKey, string category)
	{
		_internalID = internalID;
		_id = id;
		_format = format;
		_nameKey = localizationKey + NameKey;
		_targetImage = targetImage;
		_image = image;
		_negative = negative;		
		_priority = priority;
		
		_short_key = shortKey;
		_category = category;
	}

	public static FormatType ParseFormatType(string value)
	{
		// Matches enum names case-insensitively, e.g. "percent" gives Percent; empty, null or
		// unmatched text gives Invalid.
		if (string.IsNullOrEmpty(value))
			return FormatType.Invalid;
		
		if (value.Equals(FormatType.Percent.ToString(), System.StringComparison.OrdinalIgnoreCase))
			return FormatType.Percent;
		
		if (value.Equals(FormatType.Integer.ToString(), System.StringComparison.OrdinalIgnoreCase))
			return FormatType.Integer;
		
		if (value.Equals(FormatType.Seconds.ToString(), System.StringComparison.OrdinalIgnoreCase))
			return FormatType.Seconds;
		
		if (value.Equals(FormatType.Boolean.ToString(), System.StringComparison.OrdinalIgnoreCase))
			return FormatType.Boolean;
		
		return FormatType.Invalid;
	}
	/// <summary>
	/// 字面值，有颜色，还有+号处理
	/// </summary>
	/// <returns>The display string.</returns>
	/// <param name="value">Value.</param>
	public string ConvertToDisplayString(double value,bool setColor = true, bool formatThousand = true)
	{
		string preColor = string.Empty;
		if(setColor){
			// Zero counts as non-negative and gets "+"; a negative value gets no prefix and relies
			// on the number's own minus sign.
			preColor = value >= 0 ? "[00ff00]+" : "[00ff00]";
		}else{
			preColor = value >= 0 ? "+" : string.Empty;
		}
		string singleValue = string.Empty;
		switch (_format)
		{
		case FormatType.Integer:
			if (formatThousand){
				singleValue =  Utils.FormatThousands(((int)value).ToString());
			}else{
				// Without thousands formatting the value is not truncated here, so fractions are
				// kept.
				singleValue =  value.ToString();
			}
			break;
		case FormatType.Percent:
			// P2 multiplies by 100, e.g. 0.125 becomes 12.50 with a percent sign, in the current
			// culture's style.
			singleValue =  value != 0 ? string.Format("{0:P2}",value) : "0%";
			break;
		}
		
		// Closes the color tag opened in preColor only when one was opened.
		string endColor =  setColor ? "[-]":string.Empty;
		
		return preColor + singleValue + endColor;
	}
	
	/// <summary>
	/// 没有符号，有颜色
	/// </summary>
	/// <returns>The display string without pre string.</returns>
	/// <param name="value">Value.</param>
	public string ConvertToDisplayStringWithoutPreString(double value,bool setColor = true, bool formatThousand = true,bool isRed = true)
	{
		string preColor = isRed ? "[00ff00]":"[00ff00]";
		string singleValue = string.Empty;
		switch (_format)
		{
		case FormatType.Integer:
			if (formatThousand){
				singleValue =  Utils.FormatThousands(((int)value).ToString());
			}else{
				singleValue =  value.ToString();
			}
			break;
		case FormatType.Percent:
			singleValue =  value != 0 ? string.Format("{0:P2}",value) : "0%";
			break;
		}
		// Always wrapped in the color tag pair, whatever setColor is.
		return preColor + singleValue + "[-]";
	}

	/// <summary>
	/// 纯数值
	/// </summary>
	/// <returns>The display string value.</returns>
	/// <param name="value">Value.</param>
	public string ConvertToDisplayStringValue(double value, bool formatThousand = true)
	{
		string singleValue = string.Empty;
		switch (_format)
		{
		case FormatType.Integer:
			if (formatThousand){
				singleValue =  Utils.FormatThousands(((int)value).ToString());
			}else{
				// Unlike ConvertToDisplayString, this branch also truncates to an int when
				// thousands formatting is off.
				singleValue =  ((int)value).ToString();
			}
			break;
		case FormatType.Percent:
			singleValue =  value != 0 ? string.Format("{0:P2}",value) : "0%";
			break;
		}
		return singleValue;
	}
	public string ShortKey
	{
		get { return _short_key; }
	}

	public int InternalID
	{
		get{ return _internalID;}
	}

	public string ID
	{
		get { return _id; }
	}

	/// <summary>
	/// Name of property, localization by default.
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		get { return I2.Loc.ScriptLocalization.Get(_nameKey, true); }
	}

	/// <summary>
	/// 作用目标描述图
	/// </summary>
	public string TargetImage
	{
		get { return _targetImage; }
	}

	public bool IsNegative
	{
		get { return _negative; }
	}
	
	/// <summary>
	/// 加成图片名称
	/// </summary>
	public string Image
	{
		get { return "ui_" + _image; }
	}
	/// <summary>
	/// 加成图片路径
	/// </summary>
	public string ImagePath
	{
		get { return "Texture/Benefits/" +_image; }
	}

	public FormatType Format
	{
		get { return _format; }
	}
	
	public int Priority
	{
		get { return _priority; }
	}

	public string Category
	{
		get { return _category; }
	}

	public void AddSubproperty(int propertyInternalID)
	{
		// Ignores ids of zero or below and ids already added.
		if (propertyInternalID > 0 && !_subpropertyInternalIDs.Contains(propertyInternalID))
		{
			_subpropertyInternalIDs.Add(propertyInternalID);
		}
	}

	public System.Collections.ObjectModel.ReadOnlyCollection<PropertyDefinition> Subproperties
	{
		get
		{
			// Rebuilds when the resolved list's length differs from the id list's; an id not in
			// DB_Properties is skipped, so the lengths stay unequal and the rebuild runs again on
			// the next read.
			if (_subpropertyInternalIDs.Count > 0 && _subpropertyInternalIDs.Count != _subpropertyDefinitions.Count)
			{
				_subpropertyDefinitions.Clear();
				
				for (int i=0, count=_subpropertyInternalIDs.Count; i<count; ++i)
				{
					if (ConfigManager.inst.DB_Properties.Contains(_subpropertyInternalIDs[i]))
					{
						_subpropertyDefinitions.Add(ConfigManager.inst.DB_Properties[_subpropertyInternalIDs[i]]);
					}
				}
			}
			return _subpropertyDefinitions.AsReadOnly();
		}
	}
}

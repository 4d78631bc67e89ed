/// <summary>
/// Training progress comes from UseStats. The five basic troop formulas keep the configured texture
/// folder; any other formula loads its icon from "Texture/Unit/".
/// </summary>
public class QuestTrainPresent : BasePresent
{
    public QuestTrainPresent()
    {
    }

    public override void Refresh()
    {
        this.UseStats();
    }

	public override int IconType
	{
		get{
			return ICON_UITEXTURE;
		}
	}

	public override string TexturePath
	{
		get{
			string formula = this.Formula;
			bool isMirgate = false;
			if(formula == "infantry" || formula == "ranged" || formula == "cavalry" || formula == "siege"|| formula == "trap")
			{
				return base.TexturePath;
			}
			return "Texture/Unit/";
		}
	}
}

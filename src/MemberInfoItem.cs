/*
 * Fills a member row's Icon with the portrait path built from the member's portrait, plus name,
 * site, starting troops and kills.
 */
using UnityEngine;

public class MemberInfoItem : MonoBehaviour
{
	public Icon icon;

	public void SeedData(MemberDetail d)
	{
		icon.SetData("Texture/Hero/Portrait_Icon/player_portrait_icon_" + d.portrait,d.icon, new string[]
		             {
			d.fullname,
			d.site,
			d.start_troops.ToString(),
			d.kill_troops.ToString()
		});
	}
	
}

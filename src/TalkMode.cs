/*
 * Puts a localized string, keyed by the parameter, into an NPC dialogue label, wrapped in NGUI
 * color markup for every language except Arabic.
 */
using UnityEngine;
using I2.Loc;

public class TalkMode : MonoBehaviour, INPCMode{
    public UILabel content;

    public void SeedData(object param)
    {
         if(LocalizationManager.CurrentLanguageCode == "ar")
         {
             content.text = ScriptLocalization.Get(param as string, true);
         }
         else
	     {
	         content.text = "[381400]" + ScriptLocalization.Get(param as string, true) + "[-]";
	     }
       
    }
}

/*
 * Shows one title benefit as a row: a property name looked up from the benefit key, and a signed
 * percentage. Both are tinted green when the title type is zero or less and red otherwise. SetData
 * stores the three values and redraws at once, so that one call is all a caller needs.
 */
using I2.Loc;
using UnityEngine;

public class KingdomTitleBenefitSlotRenderer : MonoBehaviour {
    public UILabel benefitDescription;

    public UILabel benefitPercentage;

    private int titleType;
    private string benefitKey;
    private float benefitValue;

    public void SetData(int titleType,string benefitKey,float benefitValue)
    {
        this.titleType = titleType;
        this.benefitKey = benefitKey;
        this.benefitValue = benefitValue;

        UpdateUI();
    }



    private void UpdateUI()
    {
        int key = 0;
        // If the key does not parse as an integer, key stays 0 and property 0 is looked up.
        int.TryParse(this.benefitKey, out key);
        var property = ConfigManager.inst.DB_Properties[key];
        if (property != null)
        {
            benefitDescription.text = property.Name;
        }

        if (titleType <= 0)
        {
            benefitPercentage.color = Color.green;
            benefitDescription.color = Color.green;
            // The value is a fraction scaled by 100. For example, 0.15 gives "+15%", while -0.1
            // gives "-10%", with the minus coming from the number itself.
            benefitPercentage.text = string.Format("{0}{1}{2}", benefitValue > 0 ? "+" : "", benefitValue * 100f, "%");
        }
        else
        {
            benefitPercentage.color = Color.red;
            benefitDescription.color = Color.red;
            benefitPercentage.text = string.Format("{0}{1}{2}", benefitValue > 0 ? "+" : "", benefitValue * 100f, "%");
        }
    }
}

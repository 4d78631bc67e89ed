/*
 * Shows a dialog whose title and description are localization keys translated with Utils.XLAT. The
 * description is cut at line boundaries into chunks of a little over 2000 characters. Each chunk
 * goes into its own clone of the hidden descLabel under the table, which is then repositioned.
 */
using System.Collections.Generic;
using System.Text;
using UI;
using UnityEngine;

public class TermsOfServiceDialog : Dialog
{
    //////////////////////////////////////////////////////////////////
    public class Parameter : Dialog.DialogParameter
    {
        public string title;
        public string description;
    }

    //////////////////////////////////////////////////////////////////
    public const string Dialog_Type = "Community/TermsOfServiceDialog";
    public UILabel titleLabel;
    public UILabel descLabel;
    public UITable table;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI(orgParam as Parameter);
    }

    private void UpdateUI(Parameter param)
    {
        // A null parameter leaves the labels as they were.
        if (param == null)
            return;
        if (param.title != null && param.title.Length > 0)
            titleLabel.text = Utils.XLAT(param.title);

        // Clears earlier chunk labels so a repeated show does not stack them. descLabel itself
        // stays hidden as the template.
        UIUtils.ClearTable(table);
        NGUITools.SetActive(descLabel.gameObject, false);
        if (param.description != null && param.description.Length > 0)
        {
            string desc = Utils.XLAT(param.description);
            var lns = desc.Split('\n');
            var paragraph = new List<string>();
            var current = new StringBuilder();

            // Lines are never split and each keeps its '\n'. A chunk closes once it passes 2000
            // characters, so it can overrun by one line. For example, three 900-character lines
            // reach 901, 1802 and then 2703, which closes the chunk.
            for(int i = 0; i < lns.Length; ++i)
            {
                var ln = lns[i];
                current.Append(ln).Append('\n');
                if(current.Length > 2000)
                {
                    paragraph.Add(current.ToString());
                    current = new StringBuilder();
                }
            }
            // The remainder is always added as the last chunk; it is empty if the final line
            // closed a chunk.
            paragraph.Add(current.ToString());

            for(int i = 0; i < paragraph.Count; ++i)
            {
                var p = paragraph[i];
                GameObject go = NGUITools.AddChild(table.gameObject, descLabel.gameObject);
                NGUITools.SetActive(go, true);
                UILabel label = go.GetComponent<UILabel>();
                label.text = p;
            }
            table.Reposition();
        }
    }
}

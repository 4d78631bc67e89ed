/*
 * Draws a table as fixed-width text: a centred title, then each row between dotted separator
 * lines, with each cell centred between '|' marks. The static tableWidth is shared state.
 * ToTableString overwrites it, and AddTitle, AddLine and AddRow read it, so calling those directly
 * uses the last width set (20 until then).
 */
using System;
using System.Text;

public static class TableParser
{
    public static int tableWidth = 20;
    public static string ToTableString(DataTable dataTable, string title, int tableWidth)
    {
        StringBuilder builder = new StringBuilder();
        TableParser.tableWidth = tableWidth;
        AddTitle(builder, title, dataTable.Columns.Count);
        for (int i = 0; i < dataTable.Rows.Count; i++)
        {
            AddLine(builder, dataTable.Columns.Count);
            AddRow(builder, dataTable[i], dataTable);
        }
        AddLine(builder, dataTable.Columns.Count);
        return builder.ToString();
    }

    /// <summary>
    /// 加入标题
    /// </summary>
    public static void AddTitle(StringBuilder builder, string title, int columns)
    {
        // The title width plus its two bars equals the separator length; with width 20 and 3
        // columns both are 64 characters.
        builder.Append(string.Format("|{0}|", AlignCentre(title, tableWidth * columns + columns - 1)));
    }

    public static void AddLine(StringBuilder builder, int count)
    {
        builder.Append("\n" + new string('.', tableWidth * count + count + 1) + "\n");
    }

    public static void AddRow(StringBuilder builder,DataRow row, DataTable dataTable)
    {
        for(int j = 0; j < row.Count; j ++)
        {
            builder.Append(string.Format("|{0}",AlignCentre(row[dataTable.Columns[j]].ToString(), tableWidth)));
        }
        builder.Append("|");
    }

    private static string AlignCentre(string text,int width)
    {
        text = text != null && text.Length > width ? 
            text.Substring(0, width-3) + "..." : 
            text;
        if (string.IsNullOrEmpty(text))
        {
            return new string(' ', width);
        }
        else
        {
            // Longer text is cut to width-3 characters plus "..."; shorter text gets the odd spare
            // space on the left. Example: width 10 and "abc" pads right to 7, then left to 10,
            // giving 3 spaces before and 4 after.
            return text.PadRight(width - (width - text.Length) / 2).PadLeft(width);
        }
    }
}

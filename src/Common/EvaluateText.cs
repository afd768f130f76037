using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using GALRANIA.Common.Kofax;

namespace GALRANIA.Common
{
    /// <summary>
    /// A text box's "Setup..." menu of tokens: a clicked item puts its token at the caret.
    /// </summary>
    public abstract class EvaluateText
    {
        public static void UpdateText(TextBox textBox, ToolStripMenuItem item)
        {
            textBox.SelectedText = (string)item.Tag;
        }

        protected static void AddItem(ContextMenuStrip menu, EventHandler click, string text, string token)
        {
            menu.Items.Add(new ToolStripMenuItem(text, null, click) { Tag = token });
        }
    }

    /// <summary>
    /// File-name patterns. A token in braces stands for a value of the export, an index field's
    /// name in square brackets for its value. The box shows the braces' tokens by their names,
    /// "{Batch name}"; a pattern stores them by their keys, "{BatchName}".
    /// </summary>
    public class EvaluateFileName : EvaluateText
    {
        public static readonly EvaluateFileName Instance = new EvaluateFileName();

        private static readonly Regex m_Token = new Regex(@"\{([^{}\[\]]*)\}|\[([^{}\[\]]*)\]");

        private static readonly string[,] m_Tokens =
        {
            { "BatchName", "Batch name" },
            { "DocumentNumber", "Document number" },
            { "PageCount", "Page count" },
            { "StartDate", "Export start date" },
            { "StartTime", "Export start time" },
            { "Date", "Current date" },
            { "Time", "Current time" }
        };

        public void UpdateMenu(ContextMenuStrip menu, EventHandler click, KfxIndexValue[] indexValues)
        {
            menu.Items.Clear();
            for (int i = 0; i < m_Tokens.GetLength(0); ++i)
                AddItem(menu, click, m_Tokens[i, 1], "{" + m_Tokens[i, 1] + "}");
            menu.Items.Add(new ToolStripSeparator());
            foreach (var indexValue in indexValues)
                AddItem(menu, click, indexValue.Name, "[" + indexValue.Name + "]");
        }

        /// <summary>
        /// The pattern with every token replaced. An unknown or unclosed token throws.
        /// </summary>
        public string Evaluate(string pattern, string batchName, DateTime start, int documentNumber, int pageCount, DateTime now, KfxIndexValue[] indexValues)
        {
            if (0 <= m_Token.Replace(pattern, string.Empty).IndexOfAny(new[] { '{', '[' }))
                throw new Exception("Unclosed token in the file name.");

            return m_Token.Replace(pattern, match =>
            {
                var key = match.Groups[1].Value;
                if (!match.Groups[1].Success)
                {
                    var indexValue = indexValues.FirstOrDefault(value => value.Name == match.Groups[2].Value);
                    if (null == indexValue)
                        throw new Exception("Unknown index field: " + match.Value);
                    return indexValue.Value;
                }
                switch (key)
                {
                    case "BatchName":
                        return batchName;
                    case "DocumentNumber":
                        return documentNumber.ToString(CultureInfo.InvariantCulture);
                    case "PageCount":
                        return pageCount.ToString(CultureInfo.InvariantCulture);
                    case "StartDate":
                        return start.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    case "StartTime":
                        return start.ToString("HHmmss", CultureInfo.InvariantCulture);
                    case "Date":
                        return now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    case "Time":
                        return now.ToString("HHmmss", CultureInfo.InvariantCulture);
                    default:
                        throw new Exception("Unknown token: " + match.Value);
                }
            });
        }

        /// <summary>
        /// The text shown in the box as a pattern to store.
        /// </summary>
        public string Normalize(string text)
        {
            return Translate(text, 1, 0);
        }

        /// <summary>
        /// A stored pattern as the text to show in the box.
        /// </summary>
        public string Localize(string pattern)
        {
            return Translate(pattern, 0, 1);
        }

        private static string Translate(string text, int from, int to)
        {
            return m_Token.Replace(text, match =>
            {
                for (int i = 0; i < m_Tokens.GetLength(0); ++i)
                {
                    if (match.Groups[1].Success && m_Tokens[i, from] == match.Groups[1].Value)
                        return "{" + m_Tokens[i, to] + "}";
                }
                return match.Value;
            });
        }
    }

    /// <summary>
    /// Date formats such as "YYYYMMDD", which say how dates are written in the index values that
    /// go to date metadata fields.
    /// </summary>
    public class EvaluateDateFormat : EvaluateText
    {
        public static readonly EvaluateDateFormat Instance = new EvaluateDateFormat();

        private static readonly string[,] m_Parts =
        {
            { "YYYY", "Year (4 digits)" },
            { "YY", "Year (2 digits)" },
            { "MM", "Month" },
            { "DD", "Day" }
        };

        /// <summary>
        /// Fills the menu with the date parts; a date format takes no index fields.
        /// </summary>
        public void UpdateMenu(ContextMenuStrip menu, EventHandler click, KfxIndexValue[] indexValues)
        {
            menu.Items.Clear();
            for (int i = 0; i < m_Parts.GetLength(0); ++i)
                AddItem(menu, click, m_Parts[i, 0] + " - " + m_Parts[i, 1], m_Parts[i, 0]);
        }
    }
}

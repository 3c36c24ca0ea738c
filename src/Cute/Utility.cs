/*
 * Parses CSV text into rows of fields and hashes text with MD5. Both ConvertCSV forms share one
 * character-by-character parser and differ only in how they wrap each row. The parser tracks
 * whether it is inside quotes and whether the current line has produced anything yet. Field and
 * EndRow empty the shared field buffer, so each value starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Cute
{
    /// <summary>
    /// CSV and hash helpers of the framework.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Splits CSV text into rows (ArrayList) of fields (string). Quoted fields may hold commas,
        /// line breaks and doubled quotes; empty lines are skipped. With isTrim the spaces around
        /// each field are removed.
        /// </summary>
        public static ArrayList ConvertCSV(this string text, bool isTrim = false)
        {
            ArrayList rows = new ArrayList();
            foreach (List<string> row in Parse(text, isTrim))
            {
                rows.Add(new ArrayList(row));
            }
            return rows;
        }

        /// <summary>
        /// Gives the same rows as ConvertCSV, as string arrays, but is called as a plain static
        /// method rather than an extension.
        /// </summary>
        public static List<string[]> ConvertCSV_Array(string text, bool isTrim = false)
        {
            List<string[]> rows = new List<string[]>();
            foreach (List<string> row in Parse(text, isTrim))
            {
                rows.Add(row.ToArray());
            }
            return rows;
        }

        /// <summary>The MD5 of the UTF-8 text, as lower-case hex.</summary>
        public static string CreateHash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null text is hashed as if it were empty.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        private static List<List<string>> Parse(string text, bool isTrim)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool rowHasText = false;
            text = text ?? "";
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote becomes one literal quote and skips its
                    // partner. A single quote closes quoting, and commas and line breaks are kept
                    // as text.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }
                switch (c)
                {
                    // A quote opens quoting anywhere in a field, not only at its start. For
                    // example, a"b,c" becomes the single field ab,c.
                    case '"':
                        quoted = true;
                        // Marking the row here means a line holding only "" still yields a row
                        // with one empty field.
                        rowHasText = true;
                        break;
                    case ',':
                        row.Add(Field(field, isTrim));
                        rowHasText = true;
                        break;
                    // Carriage returns outside quotes are dropped, so CRLF lines end just like LF
                    // lines.
                    case '\r':
                        break;
                    case '\n':
                        EndRow(rows, ref row, field, isTrim, ref rowHasText);
                        break;
                    default:
                        field.Append(c);
                        rowHasText = true;
                        break;
                }
            }
            // Flushes the last line when the text has no trailing line break. After a trailing
            // break, the empty tail adds no row.
            EndRow(rows, ref row, field, isTrim, ref rowHasText);
            return rows;
        }

        private static string Field(StringBuilder field, bool isTrim)
        {
            string value = field.ToString();
            // Emptying the shared buffer here makes the next field start empty.
            field.Length = 0;
            return isTrim ? value.Trim() : value;
        }

        private static void EndRow(List<List<string>> rows, ref List<string> row, StringBuilder field, bool isTrim, ref bool rowHasText)
        {
            // A line with no characters, such as one between two line breaks, adds no row. A line
            // of only spaces still counts, even when isTrim turns it into one empty field.
            if (rowHasText)
            {
                row.Add(Field(field, isTrim));
                rows.Add(row);
            }
            // The buffer is reset even when the line is skipped, so nothing carries over into the
            // next row.
            field.Length = 0;
            row = new List<string>();
            rowHasText = false;
        }
    }
}

// Stand-in for the Ideafixxxer CSV parser plugin: parses comma-separated text (quoted fields with
// commas, doubled quotes and line breaks; \r\n or \n line ends) into rows of cells.
using System.Collections.Generic;
using System.Text;

namespace Ideafixxxer.CsvParser
{
    public class CsvParser
    {
        public string[][] Parse(string csvData)
        {
            List<string[]> rows = new List<string[]>();
            if (string.IsNullOrEmpty(csvData))
            {
                return rows.ToArray();
            }

            int start = csvData[0] == '\uFEFF' ? 1 : 0;
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool inQuotes = false;
            bool rowHasContent = false;

            for (int i = start; i < csvData.Length; i++)
            {
                char c = csvData[i];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        if (i + 1 < csvData.Length && csvData[i + 1] == '"')
                        {
                            cell.Append('"');
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        cell.Append(c);
                    }
                    continue;
                }

                if (c == '"')
                {
                    inQuotes = true;
                    rowHasContent = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                    rowHasContent = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < csvData.Length && csvData[i + 1] == '\n')
                    {
                        i++;
                    }
                    // A blank line gives no row.
                    if (rowHasContent)
                    {
                        row.Add(cell.ToString());
                        rows.Add(row.ToArray());
                    }
                    cell.Clear();
                    row.Clear();
                    rowHasContent = false;
                }
                else
                {
                    cell.Append(c);
                    rowHasContent = true;
                }
            }

            // The last line needs no line break; a trailing line break adds no empty row.
            if (rowHasContent)
            {
                row.Add(cell.ToString());
                rows.Add(row.ToArray());
            }
            return rows.ToArray();
        }
    }
}

/*
 * Parses CSV text into a grid indexed [column, row] and sized to the widest line, splitting each
 * line twice, once to measure and once to fill; cells past the end of a short row stay null.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class CSVReader : MonoBehaviour
{
    public static string[,] SplitCsvGrid(string text)
    {
        var lines = text.Split("\n"[0]);

        var width = 0;

        for (var i = 0; i < lines.Length; i++)
        {
            var row = SplitCsvLine(lines[i]);
            width = Mathf.Max(width, row.Length);
        }

        var outputGrid = new string[width, lines.Length];

        for (var j = 0; j < lines.Length; j++)
        {
            var row = SplitCsvLine(lines[j]);

            for (var i = 0; i < row.Length; i++)
            {
                outputGrid[i, j] = row[i];

                // Turns each pair of quote characters inside a field into a single quote.
                outputGrid[i, j] = outputGrid[i, j].Replace("\"\"", "\"");
            }
        }

        return outputGrid;
    }

    private static string[] SplitCsvLine(string line)
    {
        // A field is an empty spot before a comma, a double-quoted value that may contain doubled
        // quotes, or a run without commas or line breaks.
        return Regex.Matches(line,@"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)", RegexOptions.ExplicitCapture)
            .Cast<Match>()
            .Select(m => m.Groups[1].Value)
            .ToArray();
    }
}

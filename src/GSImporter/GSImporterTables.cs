/*
 * Models the JSON returned for a spreadsheet query as read-only objects. A Spreadsheet wraps a
 * Table whose cols describe the columns and whose rows hold lists of cells, each with a text value
 * v. Json.NET can fill the private setters because every property carries [JsonProperty]. The Cell
 * extensions then turn that text into values, giving 0 for text they reject instead of throwing.
 */
namespace GSImporter {
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Globalization;

    public class Cell {
        [JsonProperty]
        public string    v { get; private set; }
    }

    public class Col {
        [JsonProperty]
        public string id { get; private set; }
        [JsonProperty]
        public string label { get; private set; }
        [JsonProperty]
        public string type { get; private set; }
    }

    public class Row {
        [JsonProperty]
        public List<Cell>  c { get; private set; }
    }

    public class Spreadsheet {
        [JsonProperty]
        public string version { get; private set; }
        [JsonProperty]
        public string reqId { get; private set; }
        [JsonProperty]
        public string status { get; private set; }
        [JsonProperty]
        public string  sig { get; private set; }
        [JsonProperty]
        public Table    table { get; private set; }
    }

    public class Table {
        [JsonProperty]
        public List<Col>  cols { get; private set; }
        [JsonProperty]
        public List<Row>  rows { get; private set; }
    }

    public static class GSImporterCellExtension {
        /// <summary>
        /// True for a missing cell or one whose v is null or "", so callers can test sparse rows
        /// before parsing.
        /// </summary>
        public static bool IsNullOrEmpty(this Cell cell) {
            return (cell == null) || (string.IsNullOrEmpty(cell.v));
        }

        /// <summary>
        /// Parses with the current culture's integer rules: "42" gives 42, while "4.5" or a null v
        /// gives 0. Unlike IsNullOrEmpty, it reads cell.v directly, so the cell itself must not be
        /// null.
        /// </summary>
        public static int GetAsInt(this Cell cell) {
            int value;
            return (int.TryParse(cell.v, out value))
                ? value
                : 0;
        }

        /// <summary>
        /// The sheet writes numbers with a dot, whatever the device culture. Text that is rejected
        /// yields 0.
        /// </summary>
        public static float GetAsFloat(this Cell cell) {
            float value;
            // AllowThousands lets "1,234.5" parse as 1234.5.
            return (float.TryParse(cell.v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                ? value
                : 0;
        }
    }
}

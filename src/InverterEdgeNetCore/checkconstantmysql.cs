/*
 * Loads a JSON array into a MySQL table. ImportFromJson picks one of six record classes from the
 * type string, deserializes the unescaped JSON into a list of that class, reads each object's
 * property values by reflection and inserts one parameterized row per object. The classes below
 * are the deserialization targets, and their JsonProperty attributes map JSON keys to properties.
 * The caller's column names are paired with each class's properties by position, so the caller
 * controls both the column list and its order.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace InverterEdgeNetCore
{
    public partial class checkconstantmysql
    {
        public checkconstantmysql()
        {

        }
        public static class JsonImporter
    {
        /// <summary>
        /// filedname lists the target columns. Entry i receives the value of the i-th property of
        /// the chosen class, so its order must follow that class's property order.
        /// </summary>
        public static void ImportFromJson(string tableName, string json, string[] filedname, string type)
        {
            List<object> data = new List<object>();
            // Regex.Unescape strips backslash escapes first, so input sent as [{\"Id\":\"1\"}]
            // reaches the parser as [{"Id":"1"}].
            string unescapedJson = Regex.Unescape(json);
            // A type that matches no case leaves data empty. The connection is still opened, but
            // no row is inserted.
            switch (type)
            {
                case "Ohisulotion":
                    data = JsonConvert.DeserializeObject<List<Ohisulotion>>(unescapedJson).Cast<object>().ToList();
                    break;
                case "faultsolution":
                    data = JsonConvert.DeserializeObject<List<faultsolution>>(unescapedJson).Cast<object>().ToList();
                    break;
                case "usermanagement":
                    data = JsonConvert.DeserializeObject<List<usermanagement>>(unescapedJson).Cast<object>().ToList();
                    break;
                case "constant":
                    data = JsonConvert.DeserializeObject<List<constant>>(unescapedJson).Cast<object>().ToList();
                    break;
                case "protocoloptions":
                    data = JsonConvert.DeserializeObject<List<protocoloptions>>(unescapedJson).Cast<object>().ToList();
                    break;
                case "protocolpost":
                    data = JsonConvert.DeserializeObject<List<protocolpost>>(unescapedJson).Cast<object>().ToList();
                    break;
            }
            // This array is only a placeholder sized to filedname. Every known type replaces it
            // with that class's own property list.
            PropertyInfo[] properties = new PropertyInfo[filedname.Count()];
            switch (type)
            {
                case "Ohisulotion":
                    properties = typeof(Ohisulotion).GetProperties();
                    break;
                case "faultsolution":
                    properties = typeof(faultsolution).GetProperties();
                    break;
                case "usermanagement":
                    properties = typeof(usermanagement).GetProperties();
                    break;
                case "constant":
                    properties = typeof(constant).GetProperties();
                    break;
                case "protocoloptions":
                    properties = typeof(protocoloptions).GetProperties();
                    break;
                case "protocolpost":
                    properties = typeof(protocolpost).GetProperties();
                    break;
            }
            string server = "localhost";
            string password = InverterEdgeV32netcore.MySQL.SQLpassword;
            string database = InverterEdgeV32netcore.InverterEdgeV32.Program.SQLname;
            // The connection uses root on the local server at port 3306. The password and database
            // name come from static settings defined elsewhere.
            string connectionString = $"server={server};port=3306;user=root;password='{password}'; database='{database}';";
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // Each element gets its own INSERT, run at once and without a transaction. If a
                // later row fails, the rows already inserted stay in the table.
                foreach (var item in data)
                {
                    // For example, table "constant" with fields {"Id","name","value"} builds
                    // INSERT INTO `constant` (`Id`,`name`,`value`) VALUES (@Id,@name,@value).
                    var command = new MySqlCommand($"INSERT INTO {QuoteIdentifier(tableName)} ({string.Join(",", filedname.Select(QuoteIdentifier))}) VALUES ({string.Join(",", filedname.Select(f => "@" + f))})", connection);
                    for (int i = 0; i < filedname.Length; i++)
                    {
                        // Pairing is by index. For constant, field 0 takes Id, field 1 takes
                        // constanname and field 2 takes value. More field names than properties
                        // throws IndexOutOfRangeException.
                        var property = properties[i];
                        string paramName = "@" + filedname[i];
                        object paramValue = property.GetValue(item);
                        command.Parameters.AddWithValue(paramName, paramValue);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Wraps the name in backticks and doubles any backtick inside it, so a`b becomes `a``b`
        /// and null becomes ``.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }
    }
    /// <summary>
    /// Id has no JsonProperty attribute, so it is matched by its own name. The other properties
    /// read the JSON keys named in their attributes.
    /// </summary>
    public class Ohisulotion
    {
        public int Id { get; set; }
        [JsonProperty("指标名称")]
        public string IndicatorName { get; set; }
        [JsonProperty("指标序号")]
        public string? IndicatorNumber { get; set; }
        [JsonProperty("指标结果")]
        public string IndicatorResult { get; set; }
        [JsonProperty("解决措施")]
        public string Solution { get; set; }
    }

    public class faultsolution
    {
        public string Id { get; set; }
        [JsonProperty("故障报警代码")]
        public string FaultCode { get; set; }
        [JsonProperty("故障报警描述")]
        public string FaultDescription { get; set; }
        [JsonProperty("故障报警原因")]
        public string FaultReason { get; set; }
        [JsonProperty("故障报警解决措施")]
        public string FaultSolution { get; set; }
        [JsonProperty("找答案链接")]
        public string AnswerLink { get; set; }
        [JsonProperty("备件建议")]
        public string SparePartAdvice { get; set; }
    }

    /// <summary>
    /// None of these properties carries an attribute, so the JSON keys must match the property
    /// names.
    /// </summary>
    public class usermanagement
    {
        public string Id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string userrights { get; set; }
        public string realname { get; set; }
        public string phone { get; set; }
    }
    public class constant
    {
        public string Id { get; set; }
        [JsonProperty("常量名称")]
        public string constanname { get; set; }
        [JsonProperty("值")]
        public string value { get; set; }
    }
    /// <summary>
    /// Every field is a string, so flags such as isactive and numbers such as cycle are stored as
    /// text.
    /// </summary>
    public class protocoloptions
    {
        public string Id { get; set; }
        public string protocol { get; set; }
        public string isactive { get; set; }
        public string cycle { get; set; }
        public string parameter1 { get; set; }
        public string parameter2 { get; set; }
        public string parameter3 { get; set; }
        public string parameter4 { get; set; }
        public string parameter5 { get; set; }
        public string parameter6 { get; set; }
        public string parameter7 { get; set; }
        public string parameter8 { get; set; }
        public string parameter9 { get; set; }
        public string parameter10 { get; set; }
    }
    public class protocolpost
    {
        public string Id { get; set; }
        public string recordname { get; set; }
        public string recordname_en { get; set; }
        public string variablename { get; set; }
        public string devicetype { get; set; }
        public string isactive { get; set; }
    }
}
}

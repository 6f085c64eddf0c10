// 替代实现：Web 应用报表接口（api/system/fastreports/data/）的小型服务器，
// 所有回答都由数据文件夹中的文件算出。用法：mono ReportServer.exe PORT DATA_FOLDER
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ReportServer
{
    public class Server
    {
        private const string Api = "/api/system/fastreports/data/";
        private const int PageSize = 500;
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public Server(int port, string dataFolder)
        {
            folder = dataFolder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string answer = Answer(Uri.UnescapeDataString(context.Request.RawUrl.Split('?')[0]), context.Request.RawUrl, body);
                    context.Response.StatusCode = answer == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        private string Answer(string path, string rawPath, string body)
        {
            Match m;
            if (path.StartsWith("/printed"))
            {
                File.AppendAllText(Path.Combine(folder, "printed.log"), rawPath + Environment.NewLine);
                return "1";
            }
            if (!path.StartsWith(Api))
                return null;
            path = path.Substring(Api.Length);
            if ((m = Regex.Match(path, @"^tpl/save/(\d+)\|(\w+)\|(.+)$")).Success)
                return SaveTemplate(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, body) ? "1" : "0";
            if ((m = Regex.Match(path, @"^tpl/(\d+)\.xml$")).Success)
                return TemplateRows(row => (string)row["Id"] == m.Groups[1].Value, true, 1);
            if ((m = Regex.Match(path, @"^(\w+)/tpl\.xml$")).Success)
                return TemplateRows(row => (string)row["Type"] == m.Groups[1].Value, true, 1);
            if ((m = Regex.Match(path, @"^(\w+)/tpl/not/(\d+)\.xml$")).Success)
                return TemplateRows(row => (string)row["Type"] == m.Groups[1].Value && (string)row["Id"] != m.Groups[2].Value, false, int.MaxValue);
            if ((m = Regex.Match(path, @"^(\w+)/sources\.xml$")).Success)
                return Sources(m.Groups[1].Value, body);
            if ((m = Regex.Match(path, @"^search/element/(\w+)\.xml$")).Success)
                return SearchElements(m.Groups[1].Value);
            if ((m = Regex.Match(path, @"^queue/(\w+)\.xml$")).Success)
                return QueuedJob(m.Groups[1].Value);
            return null;
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static DataTable Read(string file)
        {
            DataSet data = new DataSet();
            if (File.Exists(file))
                data.ReadXml(file);
            return data.Tables.Count > 0 ? data.Tables[0] : new DataTable("Table");
        }

        /// <summary>一张表的回答：每行每个字段都写出</summary>
        private static string Rows(string[] columns, List<string[]> rows)
        {
            DataSet data = new DataSet("NewDataSet");
            DataTable table = data.Tables.Add("Table");
            foreach (string column in columns)
                table.Columns.Add(column);
            foreach (string[] row in rows)
                table.Rows.Add(row);
            return data.GetXml();
        }

        private string Templates
        {
            get { return Path.Combine(folder, "templates.xml"); }
        }

        private string TemplateFile(string id)
        {
            return Path.Combine(folder, "templates", id + ".frx");
        }

        private string TemplateRows(Func<DataRow, bool> wanted, bool withType, int most)
        {
            List<string[]> rows = new List<string[]>();
            foreach (DataRow row in Read(Templates).Rows)
            {
                if (rows.Count < most && wanted(row))
                {
                    string data = Base64(File.ReadAllText(TemplateFile((string)row["Id"])));
                    rows.Add(withType ? new[] { (string)row["Id"], (string)row["Name"], data, (string)row["Type"] } : new[] { (string)row["Id"], (string)row["Name"], data });
                }
            }
            return Rows(withType ? new[] { "Id", "Name", "Data", "Type" } : new[] { "Id", "Name", "Data" }, rows);
        }

        /// <summary>id 为 0 时存为新模板</summary>
        private bool SaveTemplate(string id, string type, string name, string body)
        {
            byte[] frx;
            try
            {
                frx = Convert.FromBase64String(body);
            }
            catch (FormatException)
            {
                return false;
            }
            DataTable table = Read(Templates);
            DataRow found = null;
            int last = 0;
            foreach (DataRow row in table.Rows)
            {
                last = Math.Max(last, int.Parse((string)row["Id"]));
                if ((string)row["Id"] == id)
                    found = row;
            }
            if (found == null && id != "0")
                return false;
            if (found == null)
            {
                found = table.NewRow();
                found["Id"] = (last + 1).ToString();
                table.Rows.Add(found);
            }
            found["Name"] = name;
            found["Type"] = type;
            File.WriteAllBytes(TemplateFile((string)found["Id"]), frx);
            table.DataSet.WriteXml(Templates);
            return true;
        }

        /// <summary>查询条件：{"字段":[{"OP":"=","VAL":"值"}],…}，同一字段可出现多次</summary>
        private static List<string[]> Conditions(string query)
        {
            List<string[]> conditions = new List<string[]>();
            JsonTextReader reader = new JsonTextReader(new StringReader(query));
            string field = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && reader.Depth == 1)
                    field = (string)reader.Value;
                else if (reader.TokenType == JsonToken.StartObject && reader.Depth == 2)
                {
                    JObject condition = JObject.Load(reader);
                    conditions.Add(new[] { field, (string)condition["OP"], (string)condition["VAL"] });
                }
            }
            return conditions;
        }

        private static bool Meets(DataRow row, string[] condition)
        {
            if (!row.Table.Columns.Contains(condition[0]))
                return false;
            string value = Convert.ToString(row[condition[0]]);
            string wanted = condition[2] ?? "";
            double a, b;
            int order = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out a) && double.TryParse(wanted, NumberStyles.Float, CultureInfo.InvariantCulture, out b)
                ? a.CompareTo(b) : string.CompareOrdinal(value, wanted);
            switch (condition[1])
            {
                case "=": return order == 0;
                case ">": return order > 0;
                case "<": return order < 0;
                case ">=": return order >= 0;
                case "<=": return order <= 0;
                case "<>": return order != 0;
                case "LIKE": return value.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;
                case "LIKE_S": return value.StartsWith(wanted, StringComparison.OrdinalIgnoreCase);
                case "LIKE_E": return value.EndsWith(wanted, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>该类型满足查询条件的行</summary>
        private DataSet Filtered(string type, string query)
        {
            DataTable all = Read(Path.Combine(folder, type, "rows.xml"));
            List<string[]> conditions = Conditions(query);
            DataTable table = all.Clone();
            foreach (DataRow row in all.Rows)
            {
                if (conditions.TrueForAll(condition => Meets(row, condition)))
                    table.ImportRow(row);
            }
            DataSet data = new DataSet("NewDataSet");
            data.Tables.Add(table);
            return data;
        }

        private string Sources(string type, string query)
        {
            DataSet data = Filtered(type, query);
            int total = data.Tables[0].Rows.Count;
            int totalPage = (total + PageSize - 1) / PageSize;
            return Rows(new[] { "Data", "Page", "pageSize", "Total", "TotalPage", "Sorts" }, new List<string[]> {
                new[] { Base64(data.GetXml()), "0", PageSize.ToString(), total.ToString(), totalPage.ToString(), Base64("<NewDataSet />") } });
        }

        private string SearchElements(string type)
        {
            List<string[]> rows = new List<string[]>();
            foreach (DataRow row in Read(Path.Combine(folder, type, "search.xml")).Rows)
            {
                string choices = (string)row["Choices"];
                string data = Base64(choices.Length > 0 ? File.ReadAllText(Path.Combine(folder, type, choices)) : "<NewDataSet />");
                rows.Add(new[] { (string)row["Type"], (string)row["Name"], (string)row["Value"], (string)row["FieldId"], data });
            }
            return Rows(new[] { "Type", "Name", "Value", "FieldId", "Data" }, rows);
        }

        /// <summary>队列中的打印任务：模板与按其查询条件取出的行</summary>
        private string QueuedJob(string queue)
        {
            List<string[]> rows = new List<string[]>();
            DataTable templates = Read(Templates);
            foreach (DataRow job in Read(Path.Combine(folder, "queue", queue + ".xml")).Rows)
            {
                foreach (DataRow tpl in templates.Rows)
                {
                    if ((string)tpl["Id"] == (string)job["Template"])
                    {
                        string sources = Filtered((string)tpl["Type"], (string)job["Query"]).GetXml();
                        rows.Add(new[] { (string)tpl["Name"], Base64(File.ReadAllText(TemplateFile((string)tpl["Id"]))), Base64(sources) });
                    }
                }
            }
            return Rows(new[] { "Name", "Data", "Sources" }, rows);
        }
    }
}

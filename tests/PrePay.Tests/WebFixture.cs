/*
 * WebFixture starts a database server on a free port and runs web.sql on TSB. It then copies the
 * built PrePay.Web folder to a temp folder and points the copy's web.config at that port and any
 * requested appSettings. Next it starts fastcgi-mono-server4 and nginx on further free ports, and
 * keeps requesting Login.aspx until it answers. The database comes first because its port is
 * written into the config. Browser is the HTTP client the tests use. It keeps cookies plus the
 * last URL, HTML, bytes and headers, and Click builds its post from that last HTML. Dispose stops
 * nginx, kills the started processes and deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PrePay.Tests
{
    /// <summary>
    /// Runs the web program as scripts/start.sh does, on free ports: the SQL Server stand-in (schema, rows.sql, web.sql),
    /// fastcgi-mono-server4 over a copy of the web root whose web.config points at it, and nginx in front.
    /// </summary>
    public class WebFixture : IDisposable
    {
        /// <summary>
        /// Each fixture gets its own run folder, so the default and the UseTriggerCopy fixtures
        /// never share files.
        /// </summary>
        private readonly string _run = Path.Combine(Path.GetTempPath(), "prepay-web-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _processes = new List<Process>();
        private readonly string _nginxArgs;
        /// <summary>
        /// The port is picked when the field is initialised, before the constructor body runs. The
        /// database start, the config rewrite and Scalar all use it.
        /// </summary>
        private readonly int _dbPort = DatabaseFixture.FreePort();
        public string BaseUrl { get; private set; }

        public WebFixture() : this(new string[0]) { }

        /// <summary>The web program with web.config's appSettings changed: key, value, key, value …</summary>
        protected WebFixture(params string[] appSettings)
        {
            string root = DatabaseFixture.Root, webRoot = Path.Combine(_run, "web");
            int fcgiPort = DatabaseFixture.FreePort(), webPort = DatabaseFixture.FreePort();
            Directory.CreateDirectory(Path.Combine(_run, "data"));
            // The server process is kept in _processes so Dispose can kill it.
            _processes.Add(DatabaseFixture.StartServer(_dbPort, Path.Combine(_run, "data")));
            using (var conn = new SqlConnection(DatabaseFixture.ConnectionString(_dbPort, "TSB")))
            {
                conn.Open();
                // web.sql is sent as one command on the TSB database.
                new SqlCommand(File.ReadAllText(Path.Combine(root, "tests/data/web.sql")), conn).ExecuteNonQuery();
            }

            if (!Directory.Exists(Path.Combine(root, "PrePay.Web/bin")))
                throw new InvalidOperationException("the web root has no bin/: build PrePay.Web/PrePay.Web.csproj first");
            Copy(Path.Combine(root, "PrePay.Web"), webRoot);
            string config = Path.Combine(webRoot, "web.config");
            string text = Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1,\d+", "127.0.0.1," + _dbPort);
            // Rewrites each key's value. A key that is not in the config is left as it is, and an
            // odd number of arguments throws when the last value is read.
            for (int i = 0; i < appSettings.Length; i += 2)
                text = Regex.Replace(text, "key=\"" + appSettings[i] + "\" value=\"[^\"]*\"", "key=\"" + appSettings[i] + "\" value=\"" + appSettings[i + 1] + "\"");
            File.WriteAllText(config, text);
            _processes.Add(Process.Start(new ProcessStartInfo("fastcgi-mono-server4",
                "--applications=/:" + webRoot + " --socket=tcp:127.0.0.1:" + fcgiPort) { UseShellExecute = false }));
            string nginxConf = Path.Combine(_run, "nginx.conf");
            // Fills the placeholders in the nginx.conf template with this fixture's folder, ports
            // and web root.
            File.WriteAllText(nginxConf, File.ReadAllText(Path.Combine(root, "scripts/nginx.conf")).Replace("@RUN@", _run)
                .Replace("@WEB_PORT@", webPort.ToString()).Replace("@FCGI_PORT@", fcgiPort.ToString()).Replace("@WEBROOT@", webRoot));
            _nginxArgs = "-c " + nginxConf + " -p " + _run + " -e " + _run + "/nginx-error.log";
            // The process started here is waited for and not kept, so nginx is stopped later
            // through -s stop with the same arguments.
            Process.Start(new ProcessStartInfo("nginx", _nginxArgs) { UseShellExecute = false }).WaitForExit();

            BaseUrl = "http://127.0.0.1:" + webPort;
            // Retries while the request throws WebException, 300 ms apart, and rethrows once i
            // passes 100, after about 30 seconds.
            for (int i = 0; ; i++)
            {
                try { new Browser(this).Get("/Login.aspx"); break; }
                catch (WebException) { if (i > 100) throw; System.Threading.Thread.Sleep(300); }
            }
        }

        /// <summary>Runs a query on the web program's database (TSB, or the old accounting system's OldAcc).</summary>
        public object Scalar(string sql, string database = "TSB")
        {
            // Opens a new connection on this fixture's port for each query.
            return DatabaseFixture.Query(DatabaseFixture.ConnectionString(_dbPort, database), sql);
        }

        private static void Copy(string from, string to)
        {
            // Copy creates every subfolder first, by swapping the source prefix for the target,
            // and then copies every file. Replace changes every occurrence of from in a path.
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
        }

        public void Dispose()
        {
            // Each step has its own try, so a failure in one still lets the rest run.
            try { Process.Start(new ProcessStartInfo("nginx", _nginxArgs + " -s stop") { UseShellExecute = false }).WaitForExit(); } catch { }
            foreach (var p in _processes) try { p.Kill(); p.WaitForExit(); } catch { }
            try { Directory.Delete(_run, true); } catch { }
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebFixture> { }

    /// <summary>A visitor with a cookie jar: GET, post a form back the way a browser does (fields, __VIEWSTATE, the button).</summary>
    public class Browser
    {
        private readonly WebFixture _web;
        private readonly CookieContainer _cookies = new CookieContainer();
        public string Url { get; private set; }
        public string Html { get; private set; }
        /// <summary>The last response's bytes and headers (a downloaded file).</summary>
        public byte[] Body { get; private set; }
        public WebHeaderCollection Headers { get; private set; }

        public Browser(WebFixture web) { _web = web; }

        public string Get(string path) { return Send(path, null); }

        public string Post(string path, string form) { return Send(path, form); }

        public string Login(string year, string user, string unit)
        {
            // If the last page was a Login.aspx, the login posts back to that same path and query.
            // Otherwise it posts to /Login.aspx.
            string login = Url != null && Url.Contains("/Login.aspx") ? new Uri(Url).PathAndQuery : "/Login.aspx";
            return Send(login, "default_Year=" + year + "&default_UserName=" + user + "&default_UnitNo=" + unit);
        }

        /// <summary>Posts the page's form back with the given field values and the button pressed.</summary>
        public string Click(string button, params string[] fieldValues)
        {
            // Starts from the fields of the last HTML, then applies the given name/value pairs.
            // Submit buttons are left out by FormFields, so only the pressed button is added.
            var fields = FormFields(Html);
            for (int i = 0; i < fieldValues.Length; i += 2) fields[fieldValues[i]] = fieldValues[i + 1];
            // If no input has that name, Attr gets an empty tag and returns null, and the button
            // is posted with an empty value.
            fields[button] = Attr(Regex.Match(Html, "<input[^>]*name=\"" + button + "\"[^>]*>").Value, "value");
            // Posts back to the current path and query, like a postback.
            return Send(new Uri(Url).PathAndQuery, string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
        }

        /// <summary>The tooltips (keys) of the grid's rows, in order.</summary>
        public string[] RowKeys()
        {
            return Regex.Matches(Html, "<tr[^>]*title=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        private string Send(string path, string form)
        {
            // A null form means GET. Anything else is posted as URL-encoded form data.
            var req = (HttpWebRequest)WebRequest.Create(_web.BaseUrl + path);
            req.CookieContainer = _cookies;
            if (form != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            // GetResponse throws WebException on error statuses. The fixture's start-up loop
            // depends on this.
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var body = new MemoryStream())
            {
                resp.GetResponseStream().CopyTo(body);
                // Url is the response's final address, so it reflects any redirect the request
                // followed.
                Url = resp.ResponseUri.ToString();
                Headers = resp.Headers;
                Body = body.ToArray();
                // Html is always Body decoded as UTF-8, even when the response is a file.
                return Html = Encoding.UTF8.GetString(Body);
            }
        }

        private static Dictionary<string, string> FormFields(string html)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
            {
                string type = Attr(m.Value, "type"), name = Attr(m.Value, "name");
                // Skips inputs without a double-quoted name, disabled inputs, buttons, and
                // checkboxes without a lowercase checked=. A ticked checkbox is always sent as
                // "on".
                if (name == null || m.Value.Contains("disabled=") || type == "submit" || type == "button"
                    || (type == "checkbox" && !m.Value.Contains("checked="))) continue;
                fields[name] = type == "checkbox" ? "on" : Attr(m.Value, "value") ?? "";
            }
            foreach (Match m in Regex.Matches(html, "<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                if (m.Groups[1].Value.Contains("disabled=")) continue;
                var options = Regex.Matches(m.Groups[2].Value, "<option[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                // A select posts its first selected option, else its first option, else "" when it
                // has no options.
                string selected = options.FirstOrDefault(o => o.Contains("selected=")) ?? options.FirstOrDefault();
                fields[Attr(m.Groups[1].Value, "name")] = selected == null ? "" : Attr(selected, "value");
            }
            return fields;
        }

        private static string Attr(string tag, string name)
        {
            // Only double-quoted attributes match. The value is HTML-decoded, and null means the
            // attribute is missing.
            var m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}

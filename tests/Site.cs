/*
 * Starts a site through run.sh in a folder and on ports of its own, drives it over HTTP with a
 * cookie-keeping client that reads forms back out of the returned HTML, and stops it afterwards.
 * SiteFixture.InitializeAsync passes the ports and folders to the script in environment variables
 * and waits until the script's output shows the HTTP address. DisposeAsync kills the whole process
 * tree and removes the folder. Browser turns each response into a Page, and Submit first fetches
 * the page so FormFields can copy its hidden and default fields into the post. The shared checks
 * need a signed-in Browser, so SignIn comes before them.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Mimero.Tests;

/// <summary>A site started the way a user starts it, through run.sh, on free ports and in folders of its own.</summary>
public abstract class SiteFixture : IAsyncLifetime
{
    /// <summary>
    /// Passed to run.sh as its argument and used as the prefix of the test folder's name.
    /// </summary>
    readonly string part;
    /// <summary>
    /// Filled from two event threads, one for stdout and one for stderr, so every read and write
    /// takes a lock on it.
    /// </summary>
    readonly StringBuilder output = new StringBuilder();
    Process process;

    protected SiteFixture(string part)
    {
        this.part = part;
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "run.sh"))) dir = Path.GetDirectoryName(dir);
        Root = dir;
        // Eight hex digits of a new Guid keep parallel runs apart, giving for example
        // build/tests/<part>-1a2b3c4d.
        Folder = Path.Combine(Root, "build", "tests", part + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
    }

    public string Root { get; }
    public string Folder { get; }
    public string SiteDir => Path.Combine(Folder, "site");
    public int SqlPort { get; private set; }
    public Uri Address { get; private set; }

    public virtual async Task InitializeAsync()
    {
        // Each call asks the OS for its own port, so the HTTP port and the SQL port are probed
        // separately.
        int httpPort = FreePort();
        SqlPort = FreePort();
        var start = new ProcessStartInfo("bash", new[] { Path.Combine(Root, "run.sh"), part })
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        // The ports and folders go to run.sh through the environment, so each fixture gets its own
        // data and run folders.
        start.Environment["MIMERO_HTTP_PORT"] = httpPort.ToString();
        start.Environment["MIMERO_SITE_DIR"] = SiteDir;
        start.Environment["MIMERO_RUN_DIR"] = Path.Combine(Folder, "run");
        start.Environment["MIMERO_SQL_PORT"] = SqlPort.ToString();
        start.Environment["MIMERO_SQL_DATA"] = Path.Combine(Folder, "data");
        process = Process.Start(start);
        // The handlers are attached before BeginOutputReadLine and BeginErrorReadLine, so no early
        // line is lost.
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        string address = $"http://127.0.0.1:{httpPort}/";
        // The delay is the loop's increment, so the first check runs at once and later checks run
        // every 250 ms.
        for (var waited = Stopwatch.StartNew(); ; await Task.Delay(250))
        {
            lock (output)
            {
                if (output.ToString().Contains(address)) break;
            }
            // Gives up if the script has exited or five minutes have passed, and puts everything
            // it printed into the exception.
            if (process.HasExited || waited.Elapsed > TimeSpan.FromMinutes(5))
                throw new InvalidOperationException($"run.sh {part} did not start:\n{output}");
        }
        Address = new Uri(address);
    }

    public Task DisposeAsync()
    {
        // Killing the entire tree also stops the servers that bash started, not only bash itself.
        if (process != null && !process.HasExited) process.Kill(entireProcessTree: true);
        process?.WaitForExit(10000);
        // A missing or locked folder raises an IOException, which is ignored here, so cleanup
        // never fails the test run.
        try { Directory.Delete(Folder, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    public Browser NewBrowser() => new Browser(Address);

    /// <summary>Signs in on /admin/Default.aspx, which both sites have, and checks that it leads to the admin frame.</summary>
    public async Task<Browser> SignIn(string email, string password)
    {
        Browser b = NewBrowser();
        // Success is judged only by the final URL after redirects, which must be the admin frame.
        Page p = await b.Submit("/admin/Default.aspx", new[] { ("Email", email), ("Password", password) });
        Assert.Contains("/admin/main.aspx?ID=", p.Url.PathAndQuery);
        return b;
    }

    public string SiteFile(string path) => Path.Combine(SiteDir, path.TrimStart('/'));

    public string ReadSiteFile(string path) => File.ReadAllText(SiteFile(path));

    /// <summary>
    /// Shared by every fixture in the process, and only Unique increments it.
    /// </summary>
    static int counter;

    /// <summary>A suffix that keeps the names a test creates apart from those of the other tests.</summary>
    public static string Unique() => DateTime.Now.ToString("HHmmss") + Interlocked.Increment(ref counter);

    /// <summary>The session checks that the admin frame polls, the same pages and codes in both sites.</summary>
    public async Task CheckSessionCodes(Browser b, Func<Task> signInElsewhere)
    {
        // The address carries the SecurityID cookie as ID. A later check swaps in 32 zeros to get
        // a mismatching ID.
        string main = "http://127.0.0.1/admin/main.aspx?ID=" + b.Cookie("SecurityID");
        // With a live session, each poll answers with an empty body.
        Assert.Equal("", (await b.Get("/admin/SecurityOnlines.aspx?id=1")).Html.Trim());
        Assert.Equal("", (await b.Get("/admin/SecurityUpdate.aspx?id=1")).Html.Trim());
        Assert.Equal("", (await b.Get("/admin/SecurityURL.aspx?id=1&sUrl=" + Uri.EscapeDataString(main))).Html.Trim());
        Assert.Equal("30001", (await b.Get("/admin/SecurityURL.aspx?id=1&sUrl=" + Uri.EscapeDataString("http://127.0.0.1/admin/main.aspx?ID=" + new string('0', 32)))).Html.Trim());
        // Without id, the page answers with a full page instead of a bare code.
        Assert.Contains("此网页不能在这里打开", (await b.Get("/admin/SecurityOnlines.aspx")).Html);
        await signInElsewhere();
        // After signing in elsewhere, the first browser's session gets 20003, while a browser
        // without cookies gets 20001 and 30002.
        Assert.Equal("20003", (await b.Get("/admin/SecurityOnlines.aspx?id=1")).Html.Trim());
        Browser stranger = NewBrowser();
        Assert.Equal("20001", (await stranger.Get("/admin/SecurityOnlines.aspx?id=1")).Html.Trim());
        Assert.Equal("30002", (await stranger.Get("/admin/SecurityURL.aspx?id=1&sUrl=x")).Html.Trim());
    }

    /// <summary>The database backup job, the same pages in both sites: one backup a day, listed, downloaded and deleted.</summary>
    public async Task CheckDatabaseBackups(Browser b)
    {
        // a backup that fails leaves no record behind, so it can be made once the folder is back
        Directory.Move(SiteFile("/UploadFile/DataBase"), SiteFile("/UploadFile/DataBase.away"));
        // With the backup folder moved away, the backup fails and the page starts with SF_D01.
        Assert.StartsWith("SF_D01<br/>", (await b.Get("/admin/System/SDatabase.aspx?backup=1")).Html);
        Directory.Move(SiteFile("/UploadFile/DataBase.away"), SiteFile("/UploadFile/DataBase"));
        Assert.Contains((await b.Get("/admin/System/SDatabase.aspx?backup=1")).Alerts, a => a.Contains("创建数据库备份\"操作成功"));
        // A second backup on the same day is refused.
        Assert.Contains((await b.Get("/admin/System/SDatabase.aspx?backup=1")).Alerts, a => a.Contains("已经存在有相同日期的备份"));
        Page show = await b.Get("/admin/System/SDatabase.aspx");
        // Single makes the test fail unless exactly one backup is listed.
        string path = show.Matches(@"filePath=([^']+)'").Single();
        Assert.Matches(@"^/UploadFile/DataBase/[^/]+\.bak$", path);
        // The first 15 bytes must match the SQLite file header, so the download is a whole
        // database file.
        Assert.Equal("SQLite format 3", Encoding.ASCII.GetString((await b.Get("/common/load.aspx?filePath=" + path)).Body, 0, 15));
        // a range that runs past the end of the file is cut at its end
        b.Headers.Range = new RangeHeaderValue(0, 1 << 30);
        Task<Page> rest = b.Get("/common/load.aspx?filePath=" + path);
        // The download must finish within 30 seconds; if the delay finishes first, Assert.Same
        // fails.
        Assert.Same(rest, await Task.WhenAny(rest, Task.Delay(TimeSpan.FromSeconds(30))));
        b.Headers.Range = null;
        Assert.Equal(new FileInfo(SiteFile(path)).Length, (await rest).Body.Length);
        // The delID comes from the listing loaded before the deletion.
        await b.Get("/admin/System/SDatabase.aspx?delID=" + show.Matches(@"delID=(\d+)").Single());
        Assert.Empty((await b.Get("/admin/System/SDatabase.aspx")).Matches(@"filePath=([^']+)'"));
        Assert.False(File.Exists(SiteFile(path)));
    }

    static int FreePort()
    {
        // Port 0 lets the OS pick a free loopback port, which is read back and released.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>What the browser got back: the final address after redirects and the page.</summary>
public record Page(HttpStatusCode Status, Uri Url, string Html, string ContentType, byte[] Body)
{
    /// <summary>The texts of the alert() calls the page runs, as the user reads them (a raw line break stops the script).</summary>
    public List<string> Alerts => Regex.Matches(Html, @"alert\((['""])(.*?)\1\)").Select(m => Regex.Unescape(m.Groups[2].Value)).ToList();

    /// <summary>
    /// Returns the decoded text of the first element with this id, up to its first inner tag, or an
    /// empty string if no element matches; the id goes into the pattern unescaped.
    /// </summary>
    public string Text(string id) => WebUtility.HtmlDecode(Regex.Match(Html, $"id=\"{id}\"[^>]*>([^<]*)<").Groups[1].Value);

    /// <summary>
    /// Returns null when the form has no field of this name, and the first value when it has
    /// several.
    /// </summary>
    public string Value(string name) => Browser.FormFields(Html).Where(f => f.Name == name).Select(f => f.Value).FirstOrDefault();

    /// <summary>
    /// The pattern needs a capture group; the result holds group 1 of every match.
    /// </summary>
    public List<string> Matches(string pattern) => Regex.Matches(Html, pattern).Select(m => m.Groups[1].Value).ToList();
}

/// <summary>A browser: keeps cookies, follows redirects, posts forms back with their hidden state and the button's name.</summary>
public class Browser
{
    /// <summary>
    /// One client per browser, each with its own cookie container, so two browsers never share a
    /// session.
    /// </summary>
    readonly HttpClient client;

    public Browser(Uri address)
    {
        Cookies = new CookieContainer();
        // With redirects followed, Read takes the final URL from RequestMessage.RequestUri.
        client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = true })
        {
            BaseAddress = address,
            Timeout = TimeSpan.FromMinutes(3),
        };
    }

    public CookieContainer Cookies { get; }

    public HttpRequestHeaders Headers => client.DefaultRequestHeaders;

    /// <summary>
    /// Returns null when no cookie of this name is set for the base address.
    /// </summary>
    public string Cookie(string name) => Cookies.GetCookies(client.BaseAddress)[name]?.Value;

    public async Task<Page> Get(string path) => await Read(await client.GetAsync(path));

    /// <summary>Opens the page, fills the form as given (null removes a field) and clicks the button.</summary>
    public async Task<Page> Submit(string path, (string Name, string Value)[] fields, string button = "Button1", (string Name, string File, byte[] Data)[] files = null)
    {
        Page form = await Get(path);
        // Drops every page field whose name is given in fields. For example, page fields
        // __VIEWSTATE and Email="" with fields Email="a" post __VIEWSTATE, Email=a and
        // Button1=submit.
        var values = FormFields(form.Html).Where(f => !fields.Any(g => g.Name == f.Name)).ToList();
        values.AddRange(fields.Where(f => f.Value != null));
        // Posts the clicked button's name with the value "submit"; a null button posts no button
        // field.
        if (button != null) values.Add((button, "submit"));
        return await Post(path, values, files);
    }

    /// <summary>Posts fields as a form of another page (or a script) would.</summary>
    public async Task<Page> Post(string path, IEnumerable<(string Name, string Value)> values, (string Name, string File, byte[] Data)[] files = null)
    {
        HttpContent content;
        // Without files, the body is URL-encoded. With files, it is multipart, and each file part
        // carries its field name and file name.
        if (files == null)
        {
            content = new FormUrlEncodedContent(values.Select(v => new KeyValuePair<string, string>(v.Name, v.Value)));
        }
        else
        {
            var multipart = new MultipartFormDataContent();
            foreach (var v in values) multipart.Add(new StringContent(v.Value), v.Name);
            foreach (var f in files) multipart.Add(new ByteArrayContent(f.Data), f.Name, f.File);
            content = multipart;
        }
        return await Read(await client.PostAsync(path, content));
    }

    static async Task<Page> Read(HttpResponseMessage response)
    {
        byte[] body = await response.Content.ReadAsByteArrayAsync();
        // The body is always decoded as UTF-8 for Html, while Body keeps the raw bytes for binary
        // downloads.
        return new Page(response.StatusCode, response.RequestMessage.RequestUri, Encoding.UTF8.GetString(body),
            response.Content.Headers.ContentType?.ToString(), body);
    }

    /// <summary>The fields a browser sends for the page's form: inputs, checked boxes, text areas and selected options.</summary>
    public static List<(string Name, string Value)> FormFields(string html)
    {
        var fields = new List<(string, string)>();
        // Skips inputs without a name and those of button or file types, skips unchecked boxes and
        // radios, and gives a checked box with no value the value "on".
        foreach (Match input in Regex.Matches(html, @"<input\b([^>]*)>", RegexOptions.IgnoreCase))
        {
            var a = Attributes(input.Groups[1].Value);
            string type = a.GetValueOrDefault("type", "text").ToLowerInvariant();
            if (!a.ContainsKey("name") || type is "submit" or "button" or "file" or "image") continue;
            if ((type is "checkbox" or "radio") && !a.ContainsKey("checked")) continue;
            fields.Add((a["name"], a.GetValueOrDefault("value", type is "checkbox" or "radio" ? "on" : "")));
        }
        foreach (Match area in Regex.Matches(html, @"<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            var a = Attributes(area.Groups[1].Value);
            // Drops one leading CRLF, or else every leading LF, before decoding entities.
            if (a.ContainsKey("name")) fields.Add((a["name"], WebUtility.HtmlDecode(area.Groups[2].Value.StartsWith("\r\n") ? area.Groups[2].Value.Substring(2) : area.Groups[2].Value.TrimStart('\n'))));
        }
        foreach (Match select in Regex.Matches(html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            var a = Attributes(select.Groups[1].Value);
            var options = Regex.Matches(select.Groups[2].Value, @"<option\b([^>]*)>", RegexOptions.IgnoreCase).Select(o => Attributes(o.Groups[1].Value)).ToList();
            // Uses the first selected option, or else the first option. A select without options
            // sends nothing, and a multiple select sends only one value.
            var chosen = options.FirstOrDefault(o => o.ContainsKey("selected")) ?? options.FirstOrDefault();
            if (a.ContainsKey("name") && chosen != null) fields.Add((a["name"], chosen.GetValueOrDefault("value", "")));
        }
        return fields;
    }

    /// <summary>
    /// Lowercases attribute names and keeps the first occurrence of each. A bare attribute such as
    /// checked maps to "", which is why ContainsKey is enough to test for it.
    /// </summary>
    static Dictionary<string, string> Attributes(string tag) =>
        Regex.Matches(tag, @"([\w:-]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?")
            .GroupBy(m => m.Groups[1].Value.ToLowerInvariant())
            .ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Success ? g.First().Groups[2].Value : g.First().Groups[3].Success ? g.First().Groups[3].Value : g.First().Groups[4].Value));
}

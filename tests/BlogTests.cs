/*
 * Drives a blog web application end to end over HTTP. BlogSite extends SiteFixture so that, by
 * default, it runs the site's own installer once for each test class. It also offers helpers that
 * add categories and diaries through the admin pages and read their ids back out of the listing
 * HTML. FreshBlogSite skips that installer run, so BlogInstallTests can walk each install step
 * itself. BlogTests shares one installed BlogSite across its tests, so they build names from
 * SiteFixture.Unique(), and the password test puts BlogSite.Password back afterwards.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Mimero.Tests;

/// <summary>A Blog site, installed through its installer the way a user installs it.</summary>
public class BlogSite : SiteFixture
{
    /// <summary>
    /// These are the account credentials that InitializeAsync installs. SignIn() and the sign-in
    /// tests depend on them, so any test that changes the password has to restore it afterwards.
    /// </summary>
    public const string Email = "blogger@example.com", Password = "secret1";

    /// <summary>
    /// This is the constructor xUnit calls for IClassFixture&lt;BlogSite&gt;. It asks for the full
    /// install.
    /// </summary>
    public BlogSite() : this(true) { }

    /// <summary>
    /// Passes the site name "blog" to SiteFixture and records whether InitializeAsync should run
    /// the installer. FreshBlogSite passes false.
    /// </summary>
    protected BlogSite(bool install) : base("blog") => Installs = install;

    bool Installs { get; }

    /// <summary>
    /// Runs after construction and before any test of the class. The base initialisation comes
    /// first, because the installer pages are requested on the site it prepares. Then step3 and
    /// step4 are posted in the installer's own order, with the same fields the install test uses.
    /// </summary>
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // FreshBlogSite stops here, which leaves the installer in place for BlogInstallTests.
        if (!Installs) return;
        // One browser carries both installer steps, as in the install test.
        Browser b = NewBrowser();
        // This password is the one the install test shows being accepted. A refused password would
        // leave the config's DbName empty and the site unusable.
        await b.Submit("/Install/step3.aspx", Database("mimero"));
        // Creates the account named by Email and Password, using the same field set the install
        // test submits for its own owner account.
        Page p = await b.Submit("/Install/step4.aspx", new[] { ("Email", Email), ("Password1", Password), ("Password2", Password), ("CheckBox1", "on") });
        // A failed install is caught here, before any test of the class runs against a
        // half-installed site.
        Assert.Contains("SetCompleted('succeed.aspx')", p.Html);
        // The install test shows that, after this request, the Install folder, the installer
        // assembly and the root Default.aspx are gone.
        await b.Get("/Install/succeed.aspx");
    }

    public (string, string)[] Database(string password) =>
        new[] { ("SqlName", "MimeroBlog"), ("SqlUsername", "sa"), ("SqlPassword", password), ("SqlIP", $"127.0.0.1,{SqlPort}") };

    /// <summary>
    /// Gives the BlogTests tests an admin browser. It only works while the account still has the
    /// installed password.
    /// </summary>
    public Task<Browser> SignIn() => SignIn(Email, Password);

    /// <summary>Adds a category through CategoryAdd and returns its id as CategoryShow lists it.</summary>
    public async Task<int> AddCategory(Browser b, string name, string dir)
    {
        // CategoryAdd answers a success with an alert and a refusal with Label1 text, which the
        // category test checks.
        Page p = await b.Submit("/admin/Diary/CategoryAdd.aspx", new[] { ("CategoryName", name), ("CategoryDir", dir) });
        // Fails the caller right here if the add was refused, rather than later with a parse error
        // in CategoryId.
        Assert.Contains(p.Alerts, a => a.Contains("添加分类"));
        // The add page does not report the new id, so it is read back from the category list by
        // name.
        return CategoryId(await b.Get("/admin/Diary/CategoryShow.aspx"), name);
    }

    /// <summary>
    /// Finds the escaped name at the end of a table cell and lazily takes the first CategoryModify
    /// link after it, so the id comes from that row and not a later one. For example,
    /// "随笔ab&lt;/td&gt;…CategoryModify.aspx?CategoryID=7" gives 7. With no match, Groups[1].Value
    /// is empty and int.Parse throws FormatException.
    /// </summary>
    static int CategoryId(Page show, string name) =>
        int.Parse(Regex.Match(show.Html, Regex.Escape(name) + @"</td>[\s\S]*?CategoryModify\.aspx\?CategoryID=(\d+)").Groups[1].Value);

    /// <summary>
    /// Adds a diary and returns its id. When files are given, they go along as (field, file name,
    /// bytes) uploads.
    /// </summary>
    public async Task<int> AddDiary(Browser b, int category, string title, string content = "<p>正文</p>", string tags = "", (string, string, byte[])[] files = null)
    {
        Page p = await b.Submit("/admin/Diary/DiaryAdd.aspx", new[] { ("CategoryID", category.ToString()), ("Title", title), ("Content", content), ("KeyTag", tags) }, files: files);
        // A missing category or any other refusal fails the caller here.
        Assert.Contains(p.Alerts, a => a.Contains("日记编写成功"));
        // The new diary has to appear on DiaryShow's first page, which holds 15 rows; otherwise
        // First throws. If two listed diaries share a title, the first listed one wins, so callers
        // pass unique titles.
        return Diaries(await b.Get("/admin/Diary/DiaryShow.aspx")).First(d => d.Title == title).Id;
    }

    /// <summary>The diaries DiaryShow lists on a page: id, static address and title.</summary>
    public static List<(int Id, string Url, string Title)> Diaries(Page show) =>
        Regex.Matches(show.Html, @"name=""DiaryID""[^>]*value=""(\d+)""[^\n]*\n<td[^\n]*\n<td class=""t_row"" ><a href=""([^""]*)""\s+target=""_blank"">(?:<font[^>]*>置</font>&nbsp;)?([^<]*)</a>")
            .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value, m.Groups[3].Value)).ToList();
}

/// <summary>
/// The same site, but InitializeAsync stops after the base step, so the installer is still in place
/// when BlogInstallTests starts.
/// </summary>
public class FreshBlogSite : BlogSite
{
    public FreshBlogSite() : base(false) { }
}

/// <summary>
/// Holds the single install walk-through, which needs a site that no test has installed yet.
/// </summary>
public class BlogInstallTests : IClassFixture<FreshBlogSite>
{
    readonly FreshBlogSite site;

    public BlogInstallTests(FreshBlogSite site) => this.site = site;

    /// <summary>
    /// Walks the installer in the order a user would. An uninstalled site sends visitors to the
    /// installer, and step2 checks the config file. Step3 tests and saves the database connection,
    /// and step4 creates the account and the sample content. After that the installer removes
    /// itself, and the seeded content can be used and emptied.
    /// </summary>
    [Fact]
    public async Task Install_ChecksConnectsCreatesTheAccountAndSamples_ThenRemovesItself()
    {
        Browser b = site.NewBrowser();
        Page p = await b.Get("/");
        // An uninstalled site redirects its root to the Install folder.
        Assert.EndsWith("/Install/", p.Url.AbsolutePath);
        Assert.Contains("step2.aspx", p.Html);

        string config = site.SiteFile("/xml/Config.xml");
        // With Config.xml moved aside, step2 reports it and withholds the step3 link. The file is
        // moved back before the next request so the rest of the install sees it.
        File.Move(config, config + ".away");
        p = await b.Get("/Install/step2.aspx");
        Assert.Contains("Config.xml 不可写或没有放置正确!", p.Html);
        Assert.DoesNotContain("step3.aspx", p.Html);
        File.Move(config + ".away", config);
        p = await b.Get("/Install/step2.aspx");
        // With the file restored, step2 passes its check and offers step3.
        Assert.Contains("对 Web.config 验证通过!", p.Html);
        Assert.Contains("step3.aspx", p.Html);

        // A wrong database password brings exactly one alert and leaves DbName empty, so a failed
        // connection writes nothing to the config.
        p = await b.Submit("/Install/step3.aspx", site.Database("wrong"));
        Assert.Equal(new[] { "数据库连接失败" }, p.Alerts);
        Assert.Contains("<DbName></DbName>", site.ReadSiteFile("/Mimero.config"));
        p = await b.Submit("/Install/step3.aspx", site.Database("mimero"));
        // The accepted connection redirects to step4 and stores the host together with the
        // fixture's port.
        Assert.EndsWith("/Install/step4.aspx", p.Url.AbsolutePath);
        Assert.Contains($"<DbHostIP>127.0.0.1,{site.SqlPort}</DbHostIP>", site.ReadSiteFile("/Mimero.config"));

        // Uses an account other than BlogSite.Email, so the test proves that the entered values,
        // and not a default, become the owner.
        p = await b.Submit("/Install/step4.aspx", new[] { ("Email", "owner@example.com"), ("Password1", "owner1"), ("Password2", "owner1"), ("CheckBox1", "on") });
        // The progress script reports the first stage at 10 and the sample-data stage at 90, and
        // then calls for completion.
        Assert.Contains("SetPorgressBar('10','正在创建数据库结构')", p.Html);
        Assert.Contains("SetPorgressBar('90','正在初始化测试数据')", p.Html);
        Assert.Contains("SetCompleted('succeed.aspx')", p.Html);
        // succeed.aspx links on to the admin sign-in, and after this request the installer's
        // folder, its assembly and the root Default.aspx are all gone.
        Assert.Contains("/admin/Default.aspx", (await b.Get("/Install/succeed.aspx")).Html);
        Assert.False(Directory.Exists(site.SiteFile("/Install")));
        Assert.False(File.Exists(site.SiteFile("/bin/Mimero.Install.dll")));
        Assert.False(File.Exists(site.SiteFile("/Default.aspx")));
        // A fresh browser posting to step3 again gets a 404, so the installer cannot be run a
        // second time.
        Assert.Equal(HttpStatusCode.NotFound, (await site.NewBrowser().Post("/Install/step3.aspx", site.Database("mimero"))).Status);

        // The owner signs in with the step4 values and finds the seeded default category and
        // welcome diary.
        Browser owner = await site.SignIn("owner@example.com", "owner1");
        Assert.Contains("默认分类", (await owner.Get("/admin/Diary/CategoryShow.aspx")).Html);
        // The welcome diary is the only seeded one, and the Single() call below relies on exactly
        // one being listed.
        Assert.Contains("欢迎使用 Mimero Blog", (await owner.Get("/admin/Diary/DiaryShow.aspx")).Html);

        // with no diary at all, every page is still written again
        await owner.Get("/admin/Diary/DiaryShow.aspx?delID=" + BlogSite.Diaries(await owner.Get("/admin/Diary/DiaryShow.aspx")).Single().Id);
        Assert.Contains("SetCompleted('SConfig.aspx')", (await owner.Get("/admin/System/SConfig.aspx?create=true")).Html);
    }
}

/// <summary>
/// Tests that share one installed BlogSite. xUnit runs the tests of a class one after another, so
/// they see each other's data but never race.
/// </summary>
public class BlogTests : IClassFixture<BlogSite>
{
    readonly BlogSite site;
    public BlogTests(BlogSite site) => this.site = site;

    /// <summary>
    /// Each refusal lands in its own label: a wrong password in Label2 and an unknown email in
    /// Label1. Ticking CheckBox1 makes the next visit to the sign-in page prefill the email. The
    /// second half sends six wrong passwords from another browser, after which even the right
    /// password is refused there.
    /// </summary>
    [Fact]
    public async Task SignIn_AgainstTheMemberTables_WithItsRefusals_AndTheEmailRemembered()
    {
        Browser b = site.NewBrowser();
        Assert.Equal("密码不正确", (await b.Submit("/admin/Default.aspx", new[] { ("Email", BlogSite.Email), ("Password", "not-it") })).Text("Label2"));
        Assert.Equal("帐号不存在", (await b.Submit("/admin/Default.aspx", new[] { ("Email", "nobody@example.com"), ("Password", "secret1") })).Text("Label1"));
        Page p = await b.Submit("/admin/Default.aspx", new[] { ("Email", BlogSite.Email), ("Password", BlogSite.Password), ("CheckBox1", "on") });
        // A successful sign-in lands on main.aspx with an ID of 32 uppercase hex characters in the
        // query.
        Assert.Matches(@"/admin/main\.aspx\?ID=[0-9A-F]{32}$", p.Url.PathAndQuery);
        // The same browser, carrying whatever the ticked box left in it, finds the email field
        // prefilled.
        Assert.Equal(BlogSite.Email, (await b.Get("/admin/Default.aspx")).Value("Email"));

        Browser elsewhere = site.NewBrowser();
        // These attempts carry an X-Forwarded-For header that b and the closing SignIn() browser
        // lack.
        elsewhere.Headers.Add("X-Forwarded-For", "failures.example");
        for (int i = 0; i < 6; i++)
            await elsewhere.Submit("/admin/Default.aspx", new[] { ("Email", BlogSite.Email), ("Password", "wrong" + i) });
        Assert.Equal("尝试次数太多，请稍后", (await elsewhere.Submit("/admin/Default.aspx", new[] { ("Email", BlogSite.Email), ("Password", BlogSite.Password) })).Text("Label1"));
        // The closing sign-in comes from a new browser without that header, using the shared
        // account that the following tests also use.
        await site.SignIn();
    }

    /// <summary>
    /// Follows one session from the frame to sign-out. A forged ID is refused, and the home page
    /// shows the text that the CMS test calls the unpaid version. The password is changed and then
    /// changed back, and quitting clears the session cookies.
    /// </summary>
    [Fact]
    public async Task Frame_Home_ChangePassword_AndSignOut()
    {
        Browser b = site.NewBrowser();
        Page main = await b.Submit("/admin/Default.aspx", new[] { ("Email", BlogSite.Email), ("Password", BlogSite.Password) });
        Assert.Contains("ModifyPassword.aspx", main.Html);
        // A well-formed ID that is not this session's gets ETA03. CmsTests tells the other codes
        // apart.
        Assert.Contains((await b.Get("/admin/main.aspx?ID=" + new string('B', 32))).Alerts, a => a.StartsWith("ETA03"));
        Assert.Contains("非授权用户", (await b.Get("/admin/mainHome.aspx")).Html);

        // A wrong old password is refused in Label1 and changes nothing.
        Assert.Equal("您的旧密码不正确!", (await b.Submit("/admin/ModifyPassword.aspx", new[] { ("oldPassword", "not-it"), ("Password1", "secret2"), ("Password2", "secret2") })).Text("Label1"));
        Assert.Contains((await b.Submit("/admin/ModifyPassword.aspx", new[] { ("oldPassword", BlogSite.Password), ("Password1", "secret2"), ("Password2", "secret2") })).Alerts, a => a.Contains("修改密码"));
        // Proves the new password works from a second browser. That browser then restores
        // BlogSite.Password, which later tests sign in with. b stays signed in, so sign-out can
        // still be checked on it.
        Browser again = await site.SignIn(BlogSite.Email, "secret2");
        await again.Submit("/admin/ModifyPassword.aspx", new[] { ("oldPassword", "secret2"), ("Password1", BlogSite.Password), ("Password2", BlogSite.Password) });

        // Quitting redirects to the sign-in page and removes both the Member and SecurityID
        // cookies.
        Page quit = await b.Get("/admin/mainQuit.aspx");
        Assert.EndsWith("/admin/Default.aspx", quit.Url.AbsolutePath);
        Assert.Null(b.Cookie("Member"));
        Assert.Null(b.Cookie("SecurityID"));
        // Once the session has ended, the online check answers with the code 20001.
        Assert.Equal("20001", (await b.Get("/admin/SecurityOnlines.aspx?id=1")).Html.Trim());
    }

    /// <summary>
    /// Runs the base fixture's shared session-code checks. The delegate gives those checks a way to
    /// get a newly signed-in browser.
    /// </summary>
    [Fact]
    public async Task SessionChecks_AnswerTheirCodes()
    {
        Browser b = await site.SignIn();
        await site.CheckSessionCodes(b, () => site.SignIn());
    }

    /// <summary>
    /// Every name and folder carries a Unique() suffix, so the shared site's earlier data never
    /// sets off the duplicate checks this test expects to see only from its own entries.
    /// </summary>
    [Fact]
    public async Task Categories_AddRefuseDuplicates_ModifyAndDelete()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int id = await site.AddCategory(b, "随笔" + n, "notes" + n);
        // Reusing the name with a new folder is refused, and so is a new name with the used
        // folder. Both refusals appear in Label1.
        Assert.Equal("分类名称已经存在", (await b.Submit("/admin/Diary/CategoryAdd.aspx", new[] { ("CategoryName", "随笔" + n), ("CategoryDir", "other" + n) })).Text("Label1"));
        Assert.Equal("目录已经存在", (await b.Submit("/admin/Diary/CategoryAdd.aspx", new[] { ("CategoryName", "其他" + n), ("CategoryDir", "notes" + n) })).Text("Label1"));

        Assert.Equal("随笔" + n, (await b.Get($"/admin/Diary/CategoryModify.aspx?CategoryID={id}")).Value("CategoryName"));
        // Moving the category onto the folder "default" is refused as already taken.
        Assert.Equal("目录已经存在", (await b.Submit($"/admin/Diary/CategoryModify.aspx?CategoryID={id}", new[] { ("CategoryDir", "default") })).Text("Label1"));
        // The folder given as "misc/" plus the suffix is listed with the inner slash dropped and
        // slashes around it, so "misc/ab" shows as "/miscab/".
        Page p = await b.Submit($"/admin/Diary/CategoryModify.aspx?CategoryID={id}", new[] { ("CategoryName", "杂记" + n), ("CategoryDir", "misc/" + n) });
        Assert.Contains(p.Alerts, a => a.Contains("分类修改"));
        Page show = await b.Get("/admin/Diary/CategoryShow.aspx");
        Assert.Contains($"杂记{n}</td>\n<td class=\"t_row\">/misc{n}/</td>", show.Html);

        // Deleting is a plain GET with delID, and the list is loaded again to confirm the row is
        // gone.
        await b.Get($"/admin/Diary/CategoryShow.aspx?delID={id}");
        Assert.DoesNotContain("杂记" + n, (await b.Get("/admin/Diary/CategoryShow.aspx")).Html);
    }

    /// <summary>
    /// Follows a diary from start to end. Adding without a category is refused, and then two
    /// diaries are added, one with an upload. Their static page and the category index are checked,
    /// and the first diary is topped and then untopped. It is then modified, and the two diaries
    /// are deleted through the two delete paths.
    /// </summary>
    [Fact]
    public async Task Diaries_AddWithPicture_Top_Modify_AndDelete()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int category = await site.AddCategory(b, "日常" + n, "daily" + n);
        // CategoryID 0 names no category, so the alert asks for a category to be added first.
        Assert.Contains((await b.Submit("/admin/Diary/DiaryAdd.aspx", new[] { ("CategoryID", "0"), ("Title", "无分类") })).Alerts, a => a.Contains("请先增加日志分类"));

        // The upload is four bytes under FileUpload1. The test later fetches the stored file and
        // expects the same length back.
        int first = await site.AddDiary(b, category, "今天" + n, "<p>晴<b>天</b></p>", files: new[] { ("FileUpload1", "sun.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 }) });
        int second = await site.AddDiary(b, category, "明天" + n);
        var diaries = BlogSite.Diaries(await b.Get("/admin/Diary/DiaryShow.aspx"));
        string url = diaries.First(d => d.Id == first).Url;
        // The static address is made of the category folder, a four-digit folder, a numeric folder
        // and then 14 digits followed by the diary id and .htm. Doubled braces are literal braces
        // in the interpolated string, so \d{{4}} reaches the regex as \d{4}.
        Assert.Matches($@"^/daily{n}/\d{{4}}/\d+/\d{{14}}{first}\.htm$", url);
        Assert.Contains("<h1>今天" + n + "</h1>", (await b.Get(url)).Html);
        // Both diaries appear on the category's generated index page.
        string list = (await b.Get($"/daily{n}/index.htm")).Html;
        Assert.Contains("今天" + n, list);
        Assert.Contains("明天" + n, list);
        Page modify = await b.Get($"/admin/Diary/DiaryModify.aspx?DiaryID={first}");
        // OldDiaryPic holds the stored upload's path, a 17-digit name that keeps the .png from
        // sun.png.
        Assert.Matches(@"^/UploadFile/DiaryFile/\d{17}\.png$", modify.Text("OldDiaryPic"));
        Assert.Equal(4, (await b.Get(modify.Text("OldDiaryPic"))).Body.Length);

        // IsTop=1 puts the red marker before the title. IsTop=0 takes it off again before the test
        // goes on.
        await b.Get($"/admin/Diary/DiaryShow.aspx?Page=1&DiaryID={first}&IsTop=1");
        Assert.Contains("<font color=\"#ff0000\">置</font>&nbsp;今天" + n, (await b.Get("/admin/Diary/DiaryShow.aspx")).Html);
        await b.Get($"/admin/Diary/DiaryShow.aspx?Page=1&DiaryID={first}&IsTop=0");
        Assert.DoesNotContain("置</font>&nbsp;今天" + n, (await b.Get("/admin/Diary/DiaryShow.aspx")).Html);

        // Only Title and Content are sent. The page at the same url is rewritten with the new
        // title, so the address survives a rename.
        Page saved = await b.Submit($"/admin/Diary/DiaryModify.aspx?DiaryID={first}", new[] { ("Title", "昨天" + n), ("Content", "<p>雨</p>") });
        Assert.Contains(saved.Alerts, a => a.Contains("日记修改成功"));
        Assert.Contains("<h1>昨天" + n + "</h1>", (await b.Get(url)).Html);

        // The GET delete removes the second diary from the admin list and from the category index.
        // The POST that follows uses the list's checkbox form to delete the first.
        await b.Get($"/admin/Diary/DiaryShow.aspx?delID={second}");
        Assert.DoesNotContain(BlogSite.Diaries(await b.Get("/admin/Diary/DiaryShow.aspx")), d => d.Id == second);
        Assert.DoesNotContain("明天" + n, (await b.Get($"/daily{n}/index.htm")).Html);
        await b.Submit("/admin/Diary/DiaryShow.aspx", new[] { ("DiaryID", first.ToString()) });
        Assert.DoesNotContain(BlogSite.Diaries(await b.Get("/admin/Diary/DiaryShow.aspx")), d => d.Id == first || d.Id == second);
        // Deleting also removes the static file that the url pointed at.
        Assert.False(File.Exists(site.SiteFile(url)));
    }

    /// <summary>
    /// Adds sixteen diaries to one new category. The admin list holds 15 per page and runs newest
    /// first, so the oldest of them, 01, falls onto page 2. The page total is matched as 2 to 9
    /// because earlier tests leave their own diaries behind. The generated category index spreads
    /// the 16 over four pages, four or five to a page, with 01 on index_4.htm.
    /// </summary>
    [Fact]
    public async Task Diaries_AreListedAcrossPages()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int category = await site.AddCategory(b, "长篇" + n, "long" + n);
        for (int i = 1; i <= 16; i++)
            await site.AddDiary(b, category, $"长篇{i:D2}-" + n);

        Page first = await b.Get("/admin/Diary/DiaryShow.aspx");
        Assert.Equal(15, BlogSite.Diaries(first).Count);
        Assert.Matches(@"第1页/总[2-9]页", first.Html);
        Assert.Contains("长篇01-" + n, (await b.Get("/admin/Diary/DiaryShow.aspx?Page=2")).Html);
        Assert.Contains("第1页/总4页", (await b.Get($"/long{n}/index.htm")).Html);
        Assert.Contains("长篇01-" + n, (await b.Get($"/long{n}/index_4.htm")).Html);
    }

    /// <summary>
    /// Single pages are written at HtmlDir/HtmlFile. A .html name is refused and .htm is accepted.
    /// An address already in use is refused even when the folder is written with slashes. Modifying
    /// can move a page to a new file name in its folder. The last part puts a page in the site's
    /// root folder and regenerates the whole site.
    /// </summary>
    [Fact]
    public async Task SinglePages_AddModifyDelete_WrittenAtTheirFolderAndFile()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        Assert.Equal("文件名称错误", (await b.Submit("/admin/Diary/PageAdd.aspx", new[] { ("Title", "关于"), ("Content", "<p>我</p>"), ("HtmlDir", "about" + n), ("HtmlFile", "index.html") })).Text("Label1"));
        Page p = await b.Submit("/admin/Diary/PageAdd.aspx", new[] { ("Title", "关于" + n), ("Content", "<p>关于我</p>"), ("HtmlDir", "about" + n), ("HtmlFile", "index.htm") });
        Assert.Contains(p.Alerts, a => a.Contains("单页添加"));
        Assert.Contains("<h1>关于" + n + "</h1>", (await b.Get($"/about{n}/index.htm")).Html);
        // "/about…/" with slashes is the same address as "about…" without them, so the duplicate
        // message quotes the full /about…/index.htm path.
        Assert.Equal($"生成连接重复：/about{n}/index.htm", (await b.Submit("/admin/Diary/PageAdd.aspx", new[] { ("Title", "x"), ("HtmlDir", $"/about{n}/"), ("HtmlFile", "index.htm") })).Text("Label1"));

        // The page id comes from PageShow: the cell holding its address, then the first PageModify
        // link after it.
        string id = Regex.Match((await b.Get("/admin/Diary/PageShow.aspx")).Html, $@"about{n}/index\.htm</td>[\s\S]*?PageModify\.aspx\?PageID=(\d+)").Groups[1].Value;
        // HtmlDir is not sent, so the page stays in its folder and is written as contact.htm.
        p = await b.Submit($"/admin/Diary/PageModify.aspx?PageID={id}", new[] { ("Title", "联系" + n), ("Content", "<p>邮件</p>"), ("HtmlFile", "contact.htm") });
        Assert.Contains(p.Alerts, a => a.Contains("单页修改"));
        Assert.Contains("<p>邮件</p>", (await b.Get($"/about{n}/contact.htm")).Html);

        await b.Get($"/admin/Diary/PageShow.aspx?delID={id}");
        Assert.DoesNotContain($"about{n}", (await b.Get("/admin/Diary/PageShow.aspx")).Html);

        // a page in the site's root folder is written again with the rest, and the site stays
        await b.Submit("/admin/Diary/PageAdd.aspx", new[] { ("Title", "根" + n), ("Content", "<p>根</p>"), ("HtmlDir", "/"), ("HtmlFile", $"root{n}.htm") });
        Assert.Contains("SetCompleted('SConfig.aspx')", (await b.Get("/admin/System/SConfig.aspx?create=true")).Html);
        Assert.Contains("<h1>根" + n + "</h1>", (await b.Get($"/root{n}.htm")).Html);
        Assert.True(File.Exists(site.SiteFile("/admin/Diary/PageShow.aspx")));
    }

    /// <summary>
    /// A visitor posts to the comment form on the diary's static page. An empty nickname, an empty
    /// email and blank content are each refused with a single alert. A valid comment is thanked,
    /// and the visitor is sent back to the diary. The comment then shows on the page and the
    /// counter reads 1. After the admin deletes it, both go back to empty.
    /// </summary>
    [Fact]
    public async Task Comments_PostedFromTheDiaryPage_ShownListedAndDeleted_WithCounters()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int diary = await site.AddDiary(b, await site.AddCategory(b, "评论" + n, "talk" + n), "话题" + n);
        string url = BlogSite.Diaries(await b.Get("/admin/Diary/DiaryShow.aspx")).First(d => d.Id == diary).Url;

        Browser visitor = site.NewBrowser();
        Page page = await visitor.Get(url);
        Assert.Contains("还没有人发表评论", page.Html);
        // The form's action is read from the page rather than assumed.
        string action = Regex.Match(page.Html, "<form id=\"comment_form\"[^>]*action=\"([^\"]+)\"").Groups[1].Value;
        (string, string)[] Comment(string nickname, string email, string content) =>
            new[] { ("comment_nickname", nickname), ("comment_email", email), ("comment_content", content), ("comment_code", ""), ("returnURL", url) };
        // Comment() always sends an empty code, and its returnURL is the diary address that the
        // thanks page redirects back to.
        Assert.Contains("昵称不能为空", (await visitor.Post(action, Comment("", "v@example.com", "你好"))).Alerts.Single());
        Assert.Contains("邮件不能为空", (await visitor.Post(action, Comment("访客", "", "你好"))).Alerts.Single());
        // Content made of a single space counts as empty.
        Assert.Contains("请你填写评论", (await visitor.Post(action, Comment("访客", "v@example.com", " "))).Alerts.Single());
        Page thanks = await visitor.Post(action, Comment("访客", "v@example.com", "it's 好文"));
        Assert.Contains("谢谢您的评论", thanks.Alerts.Single());
        // The redirect goes to the diary url followed by a query string.
        Assert.Contains($"window.location.href='{url}?", thanks.Html);

        Assert.Contains("<strong>访客</strong>", (await visitor.Get(url)).Html);
        // The apostrophe in "it's" is shown unchanged inside the paragraph.
        Assert.Contains("<p>it's 好文</p>", (await visitor.Get(url)).Html);
        Assert.Equal("document.write(\"1\");", (await visitor.Get($"/common/Diary_CommentNum.aspx?ID={diary}")).Html);
        // Diary_ViewNum counts a view only with tj=true. Without it the count stays at 0, and with
        // it the count becomes 1. Both answers come back as a document.write script.
        Assert.Equal("document.write(\"0\");", (await visitor.Get($"/common/Diary_ViewNum.aspx?ID={diary}")).Html);
        Assert.Equal("document.write(\"1\");", (await visitor.Get($"/common/Diary_ViewNum.aspx?ID={diary}&tj=true")).Html);
        Page code = await visitor.Get("/common/SecurityCode.aspx");
        // The security code image starts with the ASCII bytes "GIF8", and fetching it leaves no
        // vCode cookie in the visitor's browser.
        Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(code.Body, 0, 4));
        Assert.Null(visitor.Cookie("vCode"));

        Page list = await b.Get("/admin/Diary/CommentShow.aspx");
        // The row is found by the diary title linked in the cell after the CommentID checkbox, so
        // only a comment on this test's diary matches.
        string id = Regex.Match(list.Html, $@"name=""CommentID""[^>]*value=""(\d+)""[^\n]*\n<td[^>]*><a[^>]*>话题{n}").Groups[1].Value;
        await b.Submit("/admin/Diary/CommentShow.aspx", new[] { ("CommentID", id) });
        Assert.DoesNotContain("话题" + n, (await b.Get("/admin/Diary/CommentShow.aspx")).Html);
        Assert.Equal("document.write(\"0\");", (await visitor.Get($"/common/Diary_CommentNum.aspx?ID={diary}")).Html);
        Assert.Contains("还没有人发表评论", (await visitor.Get(url)).Html);
    }

    /// <summary>
    /// Blog templates: a .htm name is refused and .html is accepted. Renaming through
    /// TemplateModify moves the file. A .txt file placed by hand cannot be saved under its own
    /// name, and its content stays as it was. Deleting removes a template from the list, while
    /// blog_end.html stays listed.
    /// </summary>
    [Fact]
    public async Task Templates_ListAddOnlyHtml_ModifyAndDelete()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        Assert.Equal("模板名称错误", (await b.Submit("/admin/Diary/TemplateAdd.aspx", new[] { ("TemplateName", $"t{n}.htm"), ("TemplateContent", "x") })).Text("Label1"));
        Assert.Contains((await b.Submit("/admin/Diary/TemplateAdd.aspx", new[] { ("TemplateName", $"t{n}.html"), ("TemplateContent", "<b>{blog:name}</b>") })).Alerts, a => a.Contains("模板添加成功"));
        Assert.Contains($">t{n}.html</a>", (await b.Get("/admin/Diary/TemplateShow.aspx")).Html);
        Assert.Equal("<b>{blog:name}</b>", (await b.Get($"/admin/Diary/TemplateModify.aspx?TemplateFile=t{n}.html")).Value("TemplateContent"));
        await b.Submit($"/admin/Diary/TemplateModify.aspx?TemplateFile=t{n}.html", new[] { ("TemplateName", $"u{n}.html"), ("TemplateContent", "<i>改</i>") });
        Assert.Equal("<i>改</i>", site.ReadSiteFile($"/Template/u{n}.html"));
        Assert.False(File.Exists(site.SiteFile($"/Template/t{n}.html")));
        // The .txt file is written straight to disk, because TemplateAdd refuses that extension.
        File.WriteAllText(site.SiteFile($"/Template/r{n}.txt"), "x");
        Assert.Equal("模板名称错误", (await b.Submit($"/admin/Diary/TemplateModify.aspx?TemplateFile=r{n}.txt", new[] { ("TemplateName", $"r{n}.txt"), ("TemplateContent", "y") })).Text("Label1"));
        Assert.Equal("x", site.ReadSiteFile($"/Template/r{n}.txt"));
        await b.Get($"/admin/Diary/TemplateShow.aspx?delFile=u{n}.html");
        Page show = await b.Get("/admin/Diary/TemplateShow.aspx");
        Assert.DoesNotContain($"u{n}.html", show.Html);
        Assert.Contains(">blog_end.html</a>", show.Html);
    }

    /// <summary>
    /// Saving settings writes BlogName into Config.xml and rewrites the home index. The test then
    /// adds six diaries with a shared tag and one single page, and deletes three generated files.
    /// Regenerating everything must bring those files back with every template tag filled in.
    /// </summary>
    [Fact]
    public async Task Settings_AreSaved_AndCreateRegeneratesEveryPage()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        string name = "博客" + n;
        Assert.Contains((await b.Submit("/admin/System/SConfig.aspx", new[] { ("BlogName", name), ("Keywords", "关键字"), ("Description", "描述") })).Alerts, a => a.Contains("系统设置更新成功"));
        Assert.Contains($"<BlogName>{name}</BlogName>", site.ReadSiteFile("/xml/Config.xml"));
        Assert.Contains($"<h1>{name}</h1>", (await b.Get("/index.htm")).Html);

        int category = await site.AddCategory(b, "重建" + n, "again" + n);
        for (int i = 1; i <= 6; i++)
            await site.AddDiary(b, category, $"重建{i}-" + n, i < 6 ? "<p>正文</p>" : "<p><b>长</b>" + new string('文', 200) + "</p>", "重建" + n);
        await b.Submit("/admin/Diary/PageAdd.aspx", new[] { ("Title", "留言" + n), ("Content", "<p>留言</p>"), ("HtmlDir", "guest" + n), ("HtmlFile", "index.htm") });
        string diaryUrl = BlogSite.Diaries(await b.Get("/admin/Diary/DiaryShow.aspx")).First(d => d.Title == "重建1-" + n).Url;
        // Deleting these three files proves that the regeneration below writes them, and that they
        // are not left over from an earlier save.
        foreach (string file in new[] { "/index.htm", $"/again{n}/index.htm", $"/guest{n}/index.htm" })
            File.Delete(site.SiteFile(file));

        Page p = await b.Get("/admin/System/SConfig.aspx?create=true");
        Assert.Contains("SetCompleted('SConfig.aspx')", p.Html);
        string index = (await b.Get("/index.htm")).Html;
        Assert.Contains("第1页/总", index);
        Assert.Contains("重建6-" + n, index);
        // The index summary drops the markup and keeps 180 characters: the bold 长 plus 179 of the
        // 200 文 that follow it.
        Assert.Contains("<p>长" + new string('文', 179) + "</p>", index);
        // The home index has a second page after regeneration.
        Assert.True(File.Exists(site.SiteFile("/index_2.htm")));
        // Six diaries give the category index two pages.
        Assert.Contains("第1页/总2页", (await b.Get($"/again{n}/index.htm")).Html);
        Assert.Contains("<h1>留言" + n + "</h1>", (await b.Get($"/guest{n}/index.htm")).Html);
        string diary = (await b.Get(diaryUrl)).Html;
        Assert.Contains("<h1>重建1-" + n + "</h1>", diary);
        // The related list on diary 1's page names diary 2, which carries the same tag.
        Assert.Contains("重建2-" + n, Regex.Match(diary, "<ul class=\"about\">.*?</ul>").Value);
        foreach (string page in new[] { index, diary })
            Assert.DoesNotMatch(@"\{(blog|diary|category|comment|page):", page);
    }

    /// <summary>
    /// Runs the base fixture's shared backup checks with an admin browser.
    /// </summary>
    [Fact]
    public async Task DatabaseBackups_CreateOncePerDay_ListDownloadAndDelete()
    {
        Browser b = await site.SignIn();
        await site.CheckDatabaseBackups(b);
    }

    /// <summary>
    /// IndexUpdate.aspx rewrites index.htm only when IndexUpdateTime in Config.xml is more than 60
    /// minutes old. With the time set 59 minutes back nothing is written. With it set 62 minutes
    /// back, the deleted index comes back and the stored time is replaced. Age edits Config.xml
    /// directly through a regular expression.
    /// </summary>
    [Fact]
    public async Task IndexUpdate_RewritesAnIndexOlderThan60Minutes()
    {
        string config = site.SiteFile("/xml/Config.xml");
        void Age(int minutes) => File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<IndexUpdateTime>[^<]*</IndexUpdateTime>",
            "<IndexUpdateTime>" + DateTime.Now.AddMinutes(-minutes).ToString("yyyy/MM/dd HH:mm:ss") + "</IndexUpdateTime>"));
        Browser visitor = site.NewBrowser();
        Age(59);
        File.Delete(site.SiteFile("/index.htm"));
        await visitor.Get("/common/IndexUpdate.aspx");
        Assert.False(File.Exists(site.SiteFile("/index.htm")));
        Age(62);
        await visitor.Get("/common/IndexUpdate.aspx");
        Assert.True(File.Exists(site.SiteFile("/index.htm")));
        // The timestamp written by Age(62) has to be gone, which shows the update also refreshed
        // IndexUpdateTime.
        Assert.DoesNotContain(DateTime.Now.AddMinutes(-62).ToString("yyyy/MM/dd HH:mm:ss"), File.ReadAllText(config));
    }
}

/*
 * End-to-end tests for a content-management web application, driven over HTTP. CmsSite extends
 * SiteFixture for a site named "cms" that is used without any installer run and is signed into
 * with a fixed admin account. Its helpers create back-office accounts, columns and articles
 * through the admin pages, then read ids and static addresses back out of the list pages with
 * regular expressions. CmsTests shares one site across its tests, so names carry
 * SiteFixture.Unique() suffixes. Tests that change a password or lock out an account do it on an
 * account they add themselves.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Mimero.Tests;

public class CmsSite : SiteFixture
{
    /// <summary>
    /// Unlike BlogSite, no installer runs here, so the account that SignIn() uses has to exist
    /// already.
    /// </summary>
    public CmsSite() : base("cms") { }

    /// <summary>
    /// Every CmsTests test can sign in as this account, and no test changes its password.
    /// </summary>
    public Task<Browser> SignIn() => SignIn("admin@example.com", "123456");

    /// <summary>
    /// Adds a back-office account through AdminAdd, sending the password in both fields. The
    /// success alert is asserted, so a refused add fails the caller here.
    /// </summary>
    public async Task AddAccount(Browser admin, string email, string password)
    {
        Page p = await admin.Submit("/admin/System/AdminAdd.aspx", new[] { ("Email", email), ("Password1", password), ("Password2", password) });
        Assert.Contains(p.Alerts, a => a.Contains("添加后台帐号"));
    }

    /// <summary>Adds a column through ColumnAdd and returns its id as ColumnShow lists it.</summary>
    public async Task<int> AddColumn(Browser b, string name, string dir, int parent = 0, int type = 2)
    {
        // By default a column is type 2 at the top level (parent 0) and uses the list and info
        // templates. The single-page test passes type 3 instead.
        Page p = await b.Submit("/admin/Info/ColumnAdd.aspx", new[]
        {
            ("ColumnType", type.ToString()), ("ParentID", parent.ToString()), ("ColumnName", name), ("ColumnDir", dir),
            ("ColumnTemplate", "/Template/list.html"), ("InfoTemplate", "/Template/info.html"), ("Keywords", name), ("Description", name),
        });
        Assert.Contains(p.Alerts, a => a.Contains("添加网站栏目"));
        // The new id is read back from ColumnShow by name, and First throws if the name is not
        // listed.
        return Columns(await b.Get("/admin/Info/ColumnShow.aspx")).First(c => c.Name == name).Id;
    }

    /// <summary>
    /// Each match is one column cell: the name after a tag's closing "/&gt;" and the id in
    /// brackets. "/&gt;新闻ab&amp;nbsp;(12)&lt;/td&gt;" gives ("新闻ab", 12). The list keeps page
    /// order, which the column test uses to check sorting.
    /// </summary>
    public static List<(string Name, int Id)> Columns(Page show) =>
        Regex.Matches(show.Html, @"/>([^<>]+)&nbsp;\((\d+)\)</td>").Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value))).ToList();

    /// <summary>
    /// Posts a new article to the given column with fixed intro, author and source fields. Unlike
    /// AddDiary it returns nothing, so callers find the id through Articles.
    /// </summary>
    public async Task AddArticle(Browser b, int column, string title, string content = "<p>正文</p>", string keywords = "", (string, string, byte[])[] files = null)
    {
        Page p = await b.Submit($"/admin/Info/InfoAdd.aspx?ColumnID={column}", new[]
        {
            ("Title", title), ("Intro", "简介"), ("Content", content), ("Author", "作者"), ("CopyFrom", "来源"), ("Keywords", keywords), ("Description", ""),
        }, files: files);
        // A refused add fails the caller here.
        Assert.Contains(p.Alerts, a => a.Contains("信息添加成功"));
    }

    /// <summary>The articles InfoShow lists on a page: id, static address and title.</summary>
    public static List<(int Id, string Url, string Title)> Articles(Page show) =>
        Regex.Matches(show.Html, @"name=""InfoID""[^>]*value=""(\d+)""[^\n]*\n<td class=""t_row"" ><a href=""([^""]*)""\s+target=""_blank"">(?:<font[^>]*>荐</font>&nbsp;)?([^<]*)</a>")
            .Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value, m.Groups[3].Value)).ToList();
}

/// <summary>
/// Tests that share one CmsSite. xUnit runs them one at a time, so data from earlier tests stays in
/// the site.
/// </summary>
public class CmsTests : IClassFixture<CmsSite>
{
    readonly CmsSite site;
    public CmsTests(CmsSite site) => this.site = site;

    /// <summary>
    /// A wrong password goes to Label2 and an unknown email to Label1. The correct pair lands on
    /// the frame, with a 32-character hex ID and the left menu. The ticked box brings the email
    /// back on the next visit.
    /// </summary>
    [Fact]
    public async Task SignIn_FirstAccountReachesTheFrame_WrongInputIsNamed_EmailRemembered()
    {
        Browser b = site.NewBrowser();
        Page p = await b.Submit("/admin/Default.aspx", new[] { ("Email", "admin@example.com"), ("Password", "wrong-password") });
        Assert.Equal("密码不正确", p.Text("Label2"));
        p = await b.Submit("/admin/Default.aspx", new[] { ("Email", "nobody@example.com"), ("Password", "123456") });
        Assert.Equal("帐号不存在", p.Text("Label1"));
        p = await b.Submit("/admin/Default.aspx", new[] { ("Email", "admin@example.com"), ("Password", "123456"), ("CheckBox1", "on") });
        Assert.Matches(@"/admin/main\.aspx\?ID=[0-9A-F]{32}$", p.Url.PathAndQuery);
        Assert.Contains("LeftMenu", p.Html);
        Assert.Equal("admin@example.com", (await b.Get("/admin/Default.aspx")).Value("Email"));
    }

    /// <summary>
    /// Uses a new account, so locking it out cannot block the shared admin. The first six wrong
    /// passwords each get the normal refusal. The seventh attempt, with the right password, is
    /// refused as too many tries and stays on the sign-in page.
    /// </summary>
    [Fact]
    public async Task SignIn_MoreThanFiveFailuresAreRefused_EvenWithTheRightPassword()
    {
        string email = $"lock{SiteFixture.Unique()}@example.com";
        await site.AddAccount(await site.SignIn(), email, "abcdef");
        Browser b = site.NewBrowser();
        for (int i = 0; i < 6; i++)
            Assert.Equal("密码不正确", (await b.Submit("/admin/Default.aspx", new[] { ("Email", email), ("Password", "wrong" + i) })).Text("Label2"));
        Page p = await b.Submit("/admin/Default.aspx", new[] { ("Email", email), ("Password", "abcdef") });
        Assert.Equal("尝试次数太多，请稍后", p.Text("Label1"));
        Assert.EndsWith("/admin/Default.aspx", p.Url.AbsolutePath);
    }

    /// <summary>
    /// main.aspx gives a different alert code for each way the ID can fail. No ID gives ET000000
    /// and a three-character ID gives ETA01. A well-formed ID gives ETA02 from a browser that is
    /// not signed in and ETA03 from one whose session it does not match. The home page shows the
    /// unpaid text and not the other one.
    /// </summary>
    [Fact]
    public async Task Frame_NeedsTheSecurityId_AndHomeShowsTheUnpaidVersion()
    {
        Browser b = await site.SignIn();
        Assert.Contains((await b.Get("/admin/main.aspx")).Alerts, a => a.StartsWith("ET000000"));
        Assert.Contains((await b.Get("/admin/main.aspx?ID=123")).Alerts, a => a.StartsWith("ETA01"));
        Assert.Contains((await b.Get("/admin/main.aspx?ID=" + new string('A', 32))).Alerts, a => a.StartsWith("ETA03"));
        Assert.Contains((await site.NewBrowser().Get("/admin/main.aspx?ID=" + new string('A', 32))).Alerts, a => a.StartsWith("ETA02"));
        Page home = await b.Get("/admin/mainHome.aspx");
        Assert.Contains("非授权用户", home.Html);
        Assert.DoesNotContain("商业授权用户", home.Html);
    }

    /// <summary>
    /// Works on an added account, so the admin password that other tests use is never touched.
    /// </summary>
    [Fact]
    public async Task ChangePassword_RefusesAWrongOldOne_ThenSignOutEndsTheSession()
    {
        string email = $"pwd{SiteFixture.Unique()}@example.com";
        await site.AddAccount(await site.SignIn(), email, "abcdef");
        Browser b = await site.SignIn(email, "abcdef");
        // The wrong old password is refused in Label1, and the next submit with the right one
        // succeeds.
        Page p = await b.Submit("/admin/mainModifyPwd.aspx", new[] { ("oldPassword", "not-it"), ("Password1", "654321"), ("Password2", "654321") });
        Assert.Equal("您的旧密码不正确!", p.Text("Label1"));
        p = await b.Submit("/admin/mainModifyPwd.aspx", new[] { ("oldPassword", "abcdef"), ("Password1", "654321"), ("Password2", "654321") });
        Assert.Contains(p.Alerts, a => a.Contains("修改密码"));
        // Signing out redirects to the sign-in page and clears the Admin cookie. After that, the
        // online check answers 20001.
        p = await b.Get("/admin/mainQuit.aspx");
        Assert.EndsWith("/admin/Default.aspx", p.Url.AbsolutePath);
        Assert.Null(b.Cookie("Admin"));
        Assert.Equal("20001", (await b.Get("/admin/SecurityOnlines.aspx?id=1")).Html.Trim());
        // The new password works and the old one is refused, each tried from a new browser.
        await site.SignIn(email, "654321");
        Assert.Equal("密码不正确", (await site.NewBrowser().Submit("/admin/Default.aspx", new[] { ("Email", email), ("Password", "abcdef") })).Text("Label2"));
    }

    /// <summary>
    /// Runs the base fixture's session-code checks on an added account. The delegate signs that
    /// same account in again.
    /// </summary>
    [Fact]
    public async Task SessionChecks_AnswerTheirCodes()
    {
        string email = $"online{SiteFixture.Unique()}@example.com";
        await site.AddAccount(await site.SignIn(), email, "abcdef");
        Browser b = await site.SignIn(email, "abcdef");
        await site.CheckSessionCodes(b, () => site.SignIn(email, "abcdef"));
    }

    /// <summary>
    /// Creates three columns: two at the top level and one child under the first. The test then
    /// checks the duplicate refusals, editing, both parent-change refusals, moving columns in the
    /// list and deleting the child.
    /// </summary>
    [Fact]
    public async Task Columns_AddModifyMoveAndDelete()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int first = await site.AddColumn(b, "甲" + n, "a" + n);
        int child = await site.AddColumn(b, "甲子" + n, "child", first);
        int second = await site.AddColumn(b, "乙" + n, "b" + n);

        // A duplicate name is reported in Label1, and a duplicate folder in Label2.
        Page p = await b.Submit("/admin/Info/ColumnAdd.aspx", new[] { ("ColumnName", "乙" + n), ("ColumnDir", "other" + n), ("ParentID", "0") });
        Assert.Equal("栏目名称重复", p.Text("Label1"));
        p = await b.Submit("/admin/Info/ColumnAdd.aspx", new[] { ("ColumnName", "丙" + n), ("ColumnDir", "b" + n), ("ParentID", "0") });
        Assert.Equal("栏目目录重复", p.Text("Label2"));

        p = await b.Get($"/admin/Info/ColumnModify.aspx?ColumnID={child}");
        Assert.Equal("甲子" + n, p.Value("ColumnName"));
        // The edit form's ParentID holds the parent's id as text.
        Assert.Equal(first.ToString(), p.Value("ParentID"));
        p = await b.Submit($"/admin/Info/ColumnModify.aspx?ColumnID={child}", new[] { ("ColumnName", "甲丑" + n) });
        Assert.Contains(p.Alerts, a => a.Contains("修改网站栏目"));
        // A column cannot be its own parent, and a column that has children cannot move under
        // another parent. Both refusals go to Label1.
        Assert.Equal("你的上级栏目不能为自己", (await b.Submit($"/admin/Info/ColumnModify.aspx?ColumnID={child}", new[] { ("ParentID", child.ToString()) })).Text("Label1"));
        Assert.Equal("想要改变上级栏目，先删除或修改自己的下级栏目", (await b.Submit($"/admin/Info/ColumnModify.aspx?ColumnID={first}", new[] { ("ParentID", second.ToString()) })).Text("Label1"));

        // Order keeps only this test's three ids, in list order, so columns left by other tests do
        // not disturb the comparison.
        List<int> Order(Page show) => CmsSite.Columns(show).Select(c => c.Id).Where(id => id == first || id == child || id == second).ToList();
        Assert.Equal(new[] { first, child, second }, Order(await b.Get("/admin/Info/ColumnShow.aspx")));
        // SortStatus=1 moves a column up among its siblings, and its child moves with it, giving
        // [second, first, child]. The child is already first among its own siblings, so moving it
        // up only brings an alert. SortStatus=2 moves second back down.
        Assert.Equal(new[] { second, first, child }, Order(await b.Get($"/admin/Info/ColumnShow.aspx?ColumnID={second}&SortStatus=1")));
        Assert.Contains((await b.Get($"/admin/Info/ColumnShow.aspx?ColumnID={child}&SortStatus=1")).Alerts, a => a.Contains("已在最前面"));
        Assert.Equal(new[] { first, child, second }, Order(await b.Get($"/admin/Info/ColumnShow.aspx?ColumnID={second}&SortStatus=2")));

        // Deleting the child leaves its parent listed.
        Page show = await b.Get($"/admin/Info/ColumnShow.aspx?delID={child}");
        Assert.DoesNotContain(CmsSite.Columns(show), c => c.Id == child);
        Assert.Contains(CmsSite.Columns(show), c => c.Name == "甲" + n);
    }

    /// <summary>
    /// Adds two articles to a new column, the first with a six-byte upload, and checks the list
    /// order, static addresses and pages. The first article is then marked as recommended and
    /// modified. Finally, the second is deleted through its link and the first through the list
    /// form.
    /// </summary>
    [Fact]
    public async Task Articles_AddWithPicture_Recommend_Modify_AndDelete()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int column = await site.AddColumn(b, "新闻" + n, "news" + n);
        await site.AddArticle(b, column, "It's 第一篇" + n, files: new[] { ("FileUpload1", "photo.gif", new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }) });
        await site.AddArticle(b, column, "第二篇" + n);

        var articles = CmsSite.Articles(await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}"));
        // Titles come newest first, so articles[1] is the one with the picture.
        Assert.Equal(new[] { "第二篇" + n, "It's 第一篇" + n }, articles.Select(a => a.Title));
        var (firstId, firstUrl, _) = articles[1];
        // The address has the same shape as a blog diary's but ends in .html: the column folder, a
        // four-digit folder, a numeric folder, then 14 digits and the id.
        Assert.Matches($@"^/news{n}/\d{{4}}/\d+/\d{{14}}{firstId}\.html$", firstUrl);
        Assert.Contains("<h1>It's 第一篇" + n + "</h1>", (await b.Get(firstUrl)).Html);
        string list = (await b.Get($"/news{n}/index.html")).Html;
        Assert.Contains("It's 第一篇" + n, list);
        Assert.Contains("第二篇" + n, list);

        Page modify = await b.Get($"/admin/Info/InfoModify.aspx?InfoID={firstId}");
        string picture = modify.Text("OldInfoPic");
        // The upload is stored under a 17-digit name that keeps .gif, and it is served back with
        // all six bytes.
        Assert.Matches(@"^/UploadFile/InfoFile/\d{17}\.gif$", picture);
        Assert.Equal(6, (await b.Get(picture)).Body.Length);

        // IsElite=1 puts the red marker before the title. Articles still reads that row because
        // the marker is optional in its pattern.
        await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}&Page=1&InfoID={firstId}&IsElite=1");
        Assert.Contains("<font color=\"#ff0000\">荐</font>&nbsp;It's 第一篇" + n, (await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}")).Html);

        // Only title and content are sent. The page at the original address is rewritten, so the
        // address does not depend on the title.
        Page saved = await b.Submit($"/admin/Info/InfoModify.aspx?InfoID={firstId}", new[] { ("Title", "改后的标题" + n), ("Content", "<p>改后的内容</p>") });
        Assert.Contains(saved.Alerts, a => a.Contains("信息修改成功"));
        string page = (await b.Get(firstUrl)).Html;
        Assert.Contains("<h1>改后的标题" + n + "</h1>", page);
        Assert.Contains("<p>改后的内容</p>", page);

        // articles[0] is the second article, and here it is deleted through a GET link.
        await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}&delID={articles[0].Id}");
        Assert.Equal(new[] { firstId }, CmsSite.Articles(await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}")).Select(a => a.Id));
        // a second click on the same link finds nothing left to delete
        Assert.Equal(new[] { firstId }, CmsSite.Articles(await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}&delID={articles[0].Id}")).Select(a => a.Id));
        // The generated column index no longer lists the deleted article.
        Assert.DoesNotContain("第二篇" + n, (await b.Get($"/news{n}/index.html")).Html);
        // The list form posts InfoID to delete the remaining article, which leaves the column
        // empty.
        await b.Submit($"/admin/Info/InfoShow.aspx?ColumnID={column}", new[] { ("InfoID", firstId.ToString()) });
        Assert.Empty(CmsSite.Articles(await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}")));
    }

    /// <summary>
    /// Adds sixteen articles to one column. The admin list shows 15 and then 1 on page 2, newest
    /// first, so page 2 holds only article 01. The generated index spreads the 16 over four pages,
    /// four or five to a page. Article 16 opens index.html and article 01 is on index_4.html.
    /// </summary>
    [Fact]
    public async Task Articles_AreListedAcrossPages_InTheAdminAndOnTheColumnPages()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int column = await site.AddColumn(b, "分页" + n, "pages" + n);
        for (int i = 1; i <= 16; i++)
            await site.AddArticle(b, column, $"分页文章{i:D2}-" + n);

        Page first = await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}");
        Assert.Equal(15, CmsSite.Articles(first).Count);
        Assert.Contains("第1页/总2页", first.Html);
        // The page-2 link carries the column id, so paging stays inside the column.
        Assert.Contains($"href=\"?ColumnID={column}&Page=2\"", first.Html);
        Page second = await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}&Page=2");
        Assert.Equal(new[] { "分页文章01-" + n }, CmsSite.Articles(second).Select(a => a.Title));

        string index = (await b.Get($"/pages{n}/index.html")).Html;
        Assert.Contains("第1页/总4页", index);
        Assert.Contains("分页文章16-" + n, index);
        string last = (await b.Get($"/pages{n}/index_4.html")).Html;
        Assert.Contains("分页文章01-" + n, last);
        Assert.DoesNotContain("分页文章16-" + n, last);
    }

    /// <summary>
    /// A type 3 column holds one page of content, edited through InfoPage. Saving without a title
    /// keeps the column name as the title. A later save with a title rewrites the column's
    /// index.html with both the title and the content.
    /// </summary>
    [Fact]
    public async Task SinglePage_IsSavedAndWrittenAsTheColumnsPage()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int column = await site.AddColumn(b, "关于" + n, "about" + n, type: 3);
        Page p = await b.Submit($"/admin/Info/InfoPage.aspx?ColumnID={column}", new[] { ("Content", "<p>初稿</p>") });
        Assert.Contains(p.Alerts, a => a.Contains("单页更新成功"));
        p = await b.Get($"/admin/Info/InfoPage.aspx?ColumnID={column}");
        Assert.Equal("关于" + n, p.Value("Title"));
        Assert.Equal("<p>初稿</p>", p.Value("Content"));
        await b.Submit($"/admin/Info/InfoPage.aspx?ColumnID={column}", new[] { ("Title", "关于我们" + n), ("Content", "<p>定稿</p>") });
        string page = (await b.Get($"/about{n}/index.html")).Html;
        Assert.Contains("<h1>关于我们" + n + "</h1>", page);
        Assert.Contains("<p>定稿</p>", page);
    }

    /// <summary>
    /// Deletes one article's file and the column index, then adds an empty column. It then
    /// regenerates the whole site and checks that the home index, the column list and the article
    /// are all written, with every template tag replaced.
    /// </summary>
    [Fact]
    public async Task RegenerateAll_WritesTheIndexColumnListsAndArticles_WithEveryTagFilled()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int column = await site.AddColumn(b, "全站" + n, "all" + n);
        await site.AddArticle(b, column, "全站甲" + n, keywords: "全站" + n);
        await site.AddArticle(b, column, "全站乙" + n, keywords: "全站" + n);
        // Articles are listed newest first, so Last() is the first one added, 全站甲, and that is the
        // file deleted.
        string articleUrl = CmsSite.Articles(await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}")).Last().Url;
        File.Delete(site.SiteFile(articleUrl));
        File.Delete(site.SiteFile($"/all{n}/index.html"));
        await site.AddColumn(b, "空栏目" + n, "empty" + n);

        Page p = await b.Get("/admin/Info/InfoIndex.aspx?create=1");
        Assert.Contains("SetPorgressBar('100'", p.Html);
        Assert.Contains("SetCompleted('InfoIndex.aspx')", p.Html);

        string index = (await b.Get("/index.html")).Html;
        Assert.Contains("全站乙" + n, index);
        // The generated index calls IndexUpdate.aspx, the page that the hits test uses to refresh
        // an old index.
        Assert.Contains("/common/IndexUpdate.aspx", index);
        string list = (await b.Get($"/all{n}/index.html")).Html;
        Assert.Contains("<li class=\"on\"><a href=\"/all" + n + "/index.html\">全站" + n + "</a></li>", list);
        // The first-paragraph text depends on whether the column's id is 1. Both patterns are
        // plain text with no regex metacharacters.
        Assert.Matches(column == 1 ? "<p class=\"first\">首栏目</p>" : "<p class=\"first\">其他栏目</p>", list);
        Assert.Contains("<span>1</span>&nbsp;&nbsp;&nbsp;&nbsp;第1页/总1页", list);
        string article = (await b.Get(articleUrl)).Html;
        Assert.Contains("<h1>全站甲" + n + "</h1>", article);
        // The related list holds exactly the other article with the same keyword.
        Assert.Matches("<ul class=\"about\"><li><a href=\"[^\"]+\">全站乙" + n + "</a></li></ul>", article);
        foreach (string page in new[] { index, list, article })
            Assert.DoesNotMatch(@"\{(mimero|info|column|site):", page);
        // A column with no articles still gets an index of one page.
        Assert.Contains("第1页/总1页", (await b.Get($"/empty{n}/index.html")).Html);
    }

    /// <summary>
    /// Templates: .txt is refused, .html is accepted, and a second .html with the same name is
    /// refused. Modifying renames the file to .shtml and removes the old one. A .txt file placed by
    /// hand cannot be saved. Copying makes "Copy_" plus the name, and the copy is then deleted
    /// while info.html stays listed.
    /// </summary>
    [Fact]
    public async Task Templates_ListAddModifyCopyAndDelete()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        Page p = await b.Submit("/admin/Info/TemplateAdd.aspx", new[] { ("TemplateName", $"t{n}.txt"), ("TemplateContent", "x") });
        Assert.Equal("模板名称错误", p.Text("Label1"));
        p = await b.Submit("/admin/Info/TemplateAdd.aspx", new[] { ("TemplateName", $"t{n}.html"), ("TemplateContent", "<b>{site:name}</b>") });
        Assert.Contains(p.Alerts, a => a.Contains("模板添加成功"));
        Assert.Equal("模板名称已经存在", (await b.Submit("/admin/Info/TemplateAdd.aspx", new[] { ("TemplateName", $"t{n}.html"), ("TemplateContent", "y") })).Text("Label1"));

        p = await b.Get($"/admin/Info/TemplateModify.aspx?TemplateFile=t{n}.html");
        Assert.Equal("<b>{site:name}</b>", p.Value("TemplateContent"));
        await b.Submit($"/admin/Info/TemplateModify.aspx?TemplateFile=t{n}.html", new[] { ("TemplateName", $"u{n}.shtml"), ("TemplateContent", "<i>改</i>") });
        Assert.False(File.Exists(site.SiteFile($"/Template/t{n}.html")));
        Assert.Equal("<i>改</i>", site.ReadSiteFile($"/Template/u{n}.shtml"));
        // The .txt file is written straight to disk, because TemplateAdd refuses that extension.
        File.WriteAllText(site.SiteFile($"/Template/r{n}.txt"), "x");
        Assert.Equal("模板名称错误", (await b.Submit($"/admin/Info/TemplateModify.aspx?TemplateFile=r{n}.txt", new[] { ("TemplateName", $"r{n}.txt"), ("TemplateContent", "y") })).Text("Label1"));
        Assert.Equal("x", site.ReadSiteFile($"/Template/r{n}.txt"));

        // Copying is a GET request with CopyFile.
        Assert.Contains((await b.Get($"/admin/Info/TemplateShow.aspx?CopyFile=u{n}.shtml")).Alerts, a => a.Contains("模板复制成功"));
        Page show = await b.Get("/admin/Info/TemplateShow.aspx");
        Assert.Contains($">Copy_u{n}.shtml</a></td>\n<td class=\"t_row\">13 B</td>", show.Html); // a byte-order mark and 10 bytes
        Assert.Contains(">info.html</a>", show.Html);
        await b.Get($"/admin/Info/TemplateShow.aspx?delFile=Copy_u{n}.shtml");
        Assert.DoesNotContain($">Copy_u{n}.shtml</a>", (await b.Get("/admin/Info/TemplateShow.aspx")).Html);
    }

    /// <summary>
    /// Labels define {custom:name} tags. A new label is added, and a label reusing the seeded name
    /// "notice" is refused. Changing notice and regenerating puts its new text into the home page's
    /// notice div, and notice stays changed for the tests that follow.
    /// </summary>
    [Fact]
    public async Task Labels_AddModifyDelete_AndFillTheirCustomTags()
    {
        Browser b = await site.SignIn();
        string name = "tip" + SiteFixture.Unique();
        Page p = await b.Submit("/admin/Info/LabelAdd.aspx", new[] { ("LabelName", name), ("LabelContent", "提示：it's 初版") });
        Assert.Contains(p.Alerts, a => a.Contains("添加标签"));
        Assert.Equal("已经存在标签名称", (await b.Submit("/admin/Info/LabelAdd.aspx", new[] { ("LabelName", "notice"), ("LabelContent", "x") })).Text("Label1"));

        Page show = await b.Get("/admin/Info/LabelShow.aspx");
        // Id reads a label's id from the show page fetched once above. It finds the row by its
        // {custom:…} cell and takes the checkbox value from the line before. It is used only
        // before anything is deleted.
        string Id(string label) => Regex.Match(show.Html, @"value=""(\d+)""[^\n]*\n<td class=""t_row"">NO\.\d+</td>\n<td class=""t_row"">\{custom:" + label + @"\}").Groups[1].Value;
        Assert.Equal("提示：it's 初版", (await b.Get($"/admin/Info/LabelModify.aspx?LabelID={Id(name)}")).Value("LabelContent"));
        await b.Submit($"/admin/Info/LabelModify.aspx?LabelID={Id("notice")}", new[] { ("LabelContent", "公告：it's 新版") });
        await b.Get("/admin/Info/InfoIndex.aspx?create=1");
        Assert.Contains("<div class=\"notice\">公告：it's 新版</div>", (await b.Get("/index.html")).Html);

        // Deleting is a POST of LabelID from the list form.
        await b.Submit("/admin/Info/LabelShow.aspx", new[] { ("LabelID", Id(name)) });
        Assert.DoesNotContain("{custom:" + name + "}", (await b.Get("/admin/Info/LabelShow.aspx")).Html);
    }

    /// <summary>
    /// Adds an editor account and shows that a duplicate is refused even in upper case. It then
    /// resets the account's password and signs in with the value the alert gives, and finally
    /// deletes the account.
    /// </summary>
    [Fact]
    public async Task AdminAccounts_AddRefuseDuplicate_ResetPassword_AndDelete()
    {
        Browser admin = await site.SignIn();
        string email = $"editor{SiteFixture.Unique()}@example.com";
        await site.AddAccount(admin, email, "abcdef");
        // The upper-cased email still counts as a duplicate, so the email comparison ignores case.
        Page p = await admin.Submit("/admin/System/AdminAdd.aspx", new[] { ("Email", email.ToUpperInvariant()), ("Password1", "abcdef"), ("Password2", "abcdef") });
        Assert.Equal("登录邮箱已经存在，你重新输入!", p.Text("Label1"));

        Page show = await admin.Get("/admin/System/AdminShow.aspx");
        string id = Regex.Match(show.Html, Regex.Escape(email) + @"</td>[\s\S]*?AdminShow\.aspx\?delID=(\d+)").Groups[1].Value;
        // At least one account's delete action is shown as a disabled span instead of a link.
        Assert.Contains("<span  disabled=\"disabled\">[删除]</span>", show.Html);
        await site.SignIn(email, "abcdef");

        // Resetting with PwdID reports the new password, 123456, in its alert, and the next line
        // signs in with it.
        Assert.Contains((await admin.Get($"/admin/System/AdminShow.aspx?PwdID={id}")).Alerts, a => a.Contains("123456"));
        await site.SignIn(email, "123456");

        await admin.Get($"/admin/System/AdminShow.aspx?delID={id}");
        Assert.DoesNotContain(email, (await admin.Get("/admin/System/AdminShow.aspx")).Html);
        // After deletion, the email is an unknown account again.
        Assert.Equal("帐号不存在", (await site.NewBrowser().Submit("/admin/Default.aspx", new[] { ("Email", email), ("Password", "123456") })).Text("Label1"));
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
    /// InfoPoint counts a hit on each plain request (1, then 2) and only reports the count when
    /// tj=false. IndexUpdate.aspx rewrites index.html only when IndexTime in Config.xml is more
    /// than 100 minutes old. At 99 minutes the deleted index stays missing. At 102 minutes it is
    /// written again with the new article, and IndexTime is reset to within 5 minutes of now.
    /// </summary>
    [Fact]
    public async Task PublicPages_CountHits_AndRefreshAnIndexOlderThan100Minutes()
    {
        Browser b = await site.SignIn();
        string n = SiteFixture.Unique();
        int column = await site.AddColumn(b, "点击" + n, "hits" + n);
        await site.AddArticle(b, column, "点击文章" + n);
        int id = CmsSite.Articles(await b.Get($"/admin/Info/InfoShow.aspx?ColumnID={column}")).Single().Id;
        Browser visitor = site.NewBrowser();
        Assert.Equal("document.write(\"1\");", (await visitor.Get($"/common/InfoPoint.aspx?ID={id}")).Html);
        Assert.Equal("document.write(\"2\");", (await visitor.Get($"/common/InfoPoint.aspx?ID={id}")).Html);
        Assert.Equal("document.write(\"2\");", (await visitor.Get($"/common/InfoPoint.aspx?ID={id}&tj=false")).Html);

        string config = site.SiteFile("/xml/Config.xml");
        File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<IndexTime>[^<]*</IndexTime>", "<IndexTime>" + DateTime.Now.AddMinutes(-99).ToString("yyyy/MM/dd HH:mm:ss") + "</IndexTime>"));
        File.Delete(site.SiteFile("/index.html"));
        await visitor.Get("/common/IndexUpdate.aspx");
        Assert.False(File.Exists(site.SiteFile("/index.html")));
        File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<IndexTime>[^<]*</IndexTime>", "<IndexTime>" + DateTime.Now.AddMinutes(-102).ToString("yyyy/MM/dd HH:mm:ss") + "</IndexTime>"));
        await visitor.Get("/common/IndexUpdate.aspx");
        Assert.Contains("点击文章" + n, site.ReadSiteFile("/index.html"));
        Assert.True(DateTime.Now - DateTime.Parse(Regex.Match(File.ReadAllText(config), "<IndexTime>([^<]*)</IndexTime>").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) < TimeSpan.FromMinutes(5));
    }
}

/// <summary>A CMS as it is first started, with only what its database script seeds.</summary>
public class CmsFreshSiteTests : IClassFixture<CmsSite>
{
    /// <summary>
    /// xUnit creates a CmsSite for this class alone, so the columns, labels and settings that
    /// CmsTests leaves behind are not in this site.
    /// </summary>
    readonly CmsSite site;
    public CmsFreshSiteTests(CmsSite site) => this.site = site;

    /// <summary>
    /// Saves the site settings and checks that the response is UTF-8 HTML and that the name reaches
    /// Config.xml and the rewritten home page. No template tag may survive, and the settings form
    /// reloads with the saved values.
    /// </summary>
    [Fact]
    public async Task SiteSettings_AreSavedAndTheIndexRewritten()
    {
        Browser b = await site.SignIn();
        string name = "站点" + SiteFixture.Unique();
        Page p = await b.Submit("/admin/System/SConfig.aspx", new[] { ("SiteName", name), ("SiteKey", "关键字"), ("SiteDes", "站点描述"), ("IsAuto", "IsAuto1"), ("FileSuffix", ".html"), ("IndexTemplate", "/Template/index.html") });
        Assert.Contains(p.Alerts, a => a.Contains("网站设置更新成功"));
        // The response declares HTML in UTF-8, so the saved name comes back intact.
        Assert.Equal("text/html; charset=utf-8", p.ContentType);
        Assert.Contains($"<SiteName>{name}</SiteName>", site.ReadSiteFile("/xml/Config.xml"));
        string index = (await b.Get("/index.html")).Html;
        Assert.Contains($"<h1>{name}</h1>", index);
        Assert.DoesNotMatch(@"\{(mimero|info|column|site|custom):", index);
        p = await b.Get("/admin/System/SConfig.aspx");
        Assert.Equal(name, p.Value("SiteName"));
        Assert.Equal("IsAuto1", p.Value("IsAuto"));
        Assert.Equal("/Template/index.html", p.Value("IndexTemplate"));
    }
}

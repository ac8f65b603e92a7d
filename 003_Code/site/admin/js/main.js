// Mimero 后台框架脚本：登录状态检查
var securityTimer = null;
var securityTexts = {
    "20001": "您还没有登录或登录已经失效",
    "20002": "您的登录会话已经改变",
    "20003": "您的帐号已在其它地方登录",
    "20004": "您长时间没有操作",
    "30001": "后台框架不是在登录时的地址打开的",
    "30002": "安全验证信息已经失效"
};
function securityAsk(page, query, done) {
    var request = new XMLHttpRequest();
    request.open("GET", page + "?id=" + Math.random() + query, true);
    request.onreadystatechange = function () {
        if (request.readyState == 4 && request.status == 200) done(request.responseText.replace(/^\s+|\s+$/g, ""));
    };
    request.send(null);
}
function securityAnswer(code) {
    if (code == "" || securityTimer == null) return;
    window.clearInterval(securityTimer);
    securityTimer = null;
    alert(code + "：\n对不起，" + (securityTexts[code] || "安全验证失败") + "，请重新登录后台。");
    window.top.location.href = "Default.aspx";
}
function securityCheck() {
    securityAsk("SecurityOnlines.aspx", "", securityAnswer);
    securityAsk("SecurityURL.aspx", "&sUrl=" + encodeURIComponent(window.location.href), securityAnswer);
}
var securityChoose = tChoose;
tChoose = function (link, url) {
    securityAsk("SecurityUpdate.aspx", "", function () { });
    securityChoose(link, url);
};
window.onload = function () {
    securityTimer = window.setInterval(securityCheck, 60000);
    securityCheck();
};

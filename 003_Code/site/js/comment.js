// 日志评论表单检查
function check_comment() {
    var names = ["comment_nickname", "comment_email", "comment_content"];
    var tips = ["请填写昵称", "请填写邮箱", "请填写评论"];
    for (var i = 0; i < names.length; i++) {
        var field = document.getElementById(names[i]);
        if (!field || field.value.replace(/^\s+|\s+$/g, "") == "") {
            alert(tips[i]);
            if (field) field.focus();
            return false;
        }
    }
    return true;
}

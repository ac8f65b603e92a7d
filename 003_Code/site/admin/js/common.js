// Mimero 后台公用脚本
function tGoto() {
}
function tRedirect(url) {
    window.location.href = url;
}
function tChoose(link, url) {
    var main = window.frames["divMain"] || (window.parent && window.parent.frames["divMain"]);
    if (main) {
        main.location.href = url;
    } else {
        window.location.href = url;
    }
}
function listBoxes() {
    var boxes = [], inputs = document.getElementsByTagName("input");
    for (var i = 0; i < inputs.length; i++) {
        if (inputs[i].type == "checkbox" && inputs[i].name != "") {
            boxes.push(inputs[i]);
        }
    }
    return boxes;
}
function selectAll(box) {
    var boxes = listBoxes();
    for (var i = 0; i < boxes.length; i++) boxes[i].checked = box.checked;
}
function selectAll1() {
    var boxes = listBoxes();
    for (var i = 0; i < boxes.length; i++) boxes[i].checked = true;
}
function selectAll2() {
    var boxes = listBoxes();
    for (var i = 0; i < boxes.length; i++) boxes[i].checked = false;
}
function selectAll3() {
    var boxes = listBoxes();
    for (var i = 0; i < boxes.length; i++) boxes[i].checked = !boxes[i].checked;
}
function chkRow(box) {
    var row = box.parentNode.parentNode;
    row.style.backgroundColor = box.checked ? "#fbf9d0" : "";
}
function td_chkRow(cell, id) {
    var row = cell.parentNode;
    row.style.backgroundColor = row.style.backgroundColor ? "" : "#fbf9d0";
}

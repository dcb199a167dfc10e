// Client functions the pages' startup scripts call.
function SignOff() { document.body.innerHTML = '<p>Your session has ended. Please sign in again.</p>'; }
function height() { if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px'; }

// Lists the look-up's matches for the typed text under the box; a choice puts the name in the box and the id in its _hidden twin.
function CallAjax(box, handler, e, key) {
    var list = document.getElementById(box.id + '_list');
    if (!list) {
        list = document.createElement('div');
        list.id = box.id + '_list';
        list.style.cssText = 'position:absolute;background:#fff;border:1px solid #999';
        box.parentNode.insertBefore(list, box.nextSibling);
    }
    var xhr = new XMLHttpRequest();
    xhr.open('GET', handler + '.ashx?key=' + encodeURIComponent(key) + '&text=' + encodeURIComponent(box.value));
    xhr.onload = function () {
        list.innerHTML = '';
        JSON.parse(xhr.responseText).forEach(function (item) {
            var option = document.createElement('div');
            option.textContent = item[0];
            option.style.cursor = 'pointer';
            option.onclick = function () {
                box.value = item[0];
                document.getElementById(box.id + '_hidden').value = item[1];
                list.innerHTML = '';
            };
            list.appendChild(option);
        });
    };
    xhr.send();
}

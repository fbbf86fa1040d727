// Stand-in for Telegram's login widget script. Like the real one it draws a login button in place
// of its <script> tag and, once the user has signed in, runs the page's data-onauth code with
// `user` set to {id, first_name, username, photo_url, auth_date, hash}. Instead of Telegram it
// asks for the Telegram id, first name and username in a small form.
(function () {
    const script = document.currentScript;
    const onAuth = new Function('user', script.getAttribute('data-onauth') || '');

    const widget = document.createElement('form');
    widget.className = 'telegram-login-standin';
    widget.style.cssText = 'display:inline-flex;gap:4px;align-items:center;flex-wrap:wrap;';
    widget.innerHTML =
        '<button type="button" class="tg-login" style="background:#54a9eb;color:#fff;border:0;border-radius:16px;padding:6px 14px;cursor:pointer;">Log in with Telegram</button>' +
        '<span class="tg-fields" hidden>' +
        '<input name="id" type="number" placeholder="Telegram id" required style="width:110px">' +
        '<input name="first_name" placeholder="First name" required style="width:100px">' +
        '<input name="username" placeholder="Username" style="width:100px">' +
        '<button type="submit">Sign in</button>' +
        '</span>';

    widget.querySelector('.tg-login').addEventListener('click', () => {
        widget.querySelector('.tg-fields').hidden = false;
        widget.querySelector('[name=id]').focus();
    });
    widget.addEventListener('submit', event => {
        event.preventDefault();
        const data = new FormData(widget);
        onAuth({
            id: Number(data.get('id')),
            first_name: String(data.get('first_name')).trim(),
            username: String(data.get('username')).trim().replace(/^@/, ''),
            photo_url: '',
            auth_date: Math.floor(Date.now() / 1000),
            hash: ''
        });
    });

    script.replaceWith(widget);
})();

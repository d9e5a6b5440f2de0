# SMTP server of the alert-channel tests (Debian's python3-aiosmtpd) on 127.0.0.1:PORT:
# accepts only LOGIN/PASSWORD, appends each message with its login to OUT, holds the sender
# 1.5 s before answering so the test can see its dial-up connection up.
import sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword

port, login, password, out = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]


class Handler:
    async def handle_DATA(self, server, session, envelope):
        time.sleep(1.5)
        with open(out, 'a') as f:
            f.write('LOGIN %s\n%s\n' % (session.auth_data.login.decode() if session.auth_data else '-', envelope.content.decode()))
        return '250 OK'


def check(server, session, envelope, mechanism, auth_data):
    ok = isinstance(auth_data, LoginPassword) and auth_data.login.decode() == login and auth_data.password.decode() == password
    return AuthResult(success=ok, auth_data=auth_data)


c = Controller(Handler(), hostname='127.0.0.1', port=port, authenticator=check, auth_require_tls=False)
c.start()
print('ready', flush=True)
sys.stdin.read()
c.stop()

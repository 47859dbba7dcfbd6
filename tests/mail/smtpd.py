# SMTP server for the tests and for a manual run: aiosmtpd with AUTH PLAIN/LOGIN checked against
# one user and password, no TLS, delivering into a Maildir.
# Usage: /usr/bin/python3 smtpd.py PORT MAILDIR USER PASSWORD
import sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult, LoginPassword

port, maildir, user, password = sys.argv[1:5]

def authenticator(server, session, envelope, mechanism, data):
    ok = isinstance(data, LoginPassword) and data.login.decode() == user and data.password.decode() == password
    return AuthResult(success=ok, handled=False)

Controller(Mailbox(maildir), hostname="127.0.0.1", port=int(port), authenticator=authenticator,
           auth_require_tls=False).start()
while True:
    time.sleep(3600)

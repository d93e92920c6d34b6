# Test mail server: aiosmtpd on 127.0.0.1 with a new self-signed certificate, STARTTLS required on
# port 25 and implicit TLS on port 465, a login that takes only from@example.test / secret, and a
# Maildir mailbox. Arguments: port, maildir.
import os, ssl, subprocess, sys, tempfile, time
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

port, maildir = int(sys.argv[1]), sys.argv[2]
folder = tempfile.mkdtemp()
cert, key = os.path.join(folder, "cert.pem"), os.path.join(folder, "key.pem")
subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-subj", "/CN=localhost", "-days", "1",
                "-keyout", key, "-out", cert], check=True, capture_output=True)
context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)

def login(server, session, envelope, mechanism, data):
    return AuthResult(success=(data.login, data.password) == (b"from@example.test", b"secret"))

# aiosmtpd counts only STARTTLS as TLS when it decides to offer AUTH.
tls = {"ssl_context": context, "auth_require_tls": False} if port == 465 else {"tls_context": context, "require_starttls": True}
Controller(Mailbox(maildir), hostname="127.0.0.1", port=port, authenticator=login, auth_required=True, **tls).start()
while True:
    time.sleep(60)

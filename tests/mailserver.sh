#!/usr/bin/env bash
# Starts a mail server on this machine for the mail tests and for trials: Debian's postfix (SMTP)
# and dovecot (IMAP, POP3) on loopback, with one system user whose mail lands in ~/Maildir and
# who is addressed at localhost or privatix.test. Postfix logs SMTP clients in through dovecot.
# Installs what is missing; running it again does no harm. Run as root.
# Settings (the tests read the same ones): PRIVATIX_MAIL_USER, PRIVATIX_MAIL_PASSWORD.
set -euo pipefail
user=${PRIVATIX_MAIL_USER:-privatix}
password=${PRIVATIX_MAIL_PASSWORD:-privatix-test}

if ! command -v postfix >/dev/null || ! command -v dovecot >/dev/null; then
  echo "postfix postfix/main_mailer_type select Local only" | debconf-set-selections
  echo "postfix postfix/mailname string localhost" | debconf-set-selections
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y postfix dovecot-imapd dovecot-pop3d openssl
fi

id "$user" >/dev/null 2>&1 || useradd -m "$user"
echo "$user:$password" | chpasswd

postconf -e 'inet_interfaces = loopback-only' 'inet_protocols = ipv4' 'mydestination = localhost, privatix.test' 'home_mailbox = Maildir/' \
  'smtpd_sasl_auth_enable = yes' 'smtpd_sasl_type = dovecot' 'smtpd_sasl_path = private/auth'
cat > /etc/dovecot/conf.d/99-privatix.conf <<'CONF'
mail_location = maildir:~/Maildir
disable_plaintext_auth = no
auth_mechanisms = plain login
ssl = no
listen = 127.0.0.1
service auth {
  unix_listener /var/spool/postfix/private/auth {
    mode = 0660
    user = postfix
    group = postfix
  }
}
CONF
if [ ! -f /etc/dovecot/private/dovecot.pem ]; then
  mkdir -p /etc/dovecot/private
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -keyout /etc/dovecot/private/dovecot.key -out /etc/dovecot/private/dovecot.pem >/dev/null 2>&1
fi

if postfix status >/dev/null 2>&1; then postfix reload >/dev/null 2>&1; else postfix start >/dev/null 2>&1; fi
if doveadm service status >/dev/null 2>&1 || pgrep -x dovecot >/dev/null; then dovecot reload >/dev/null 2>&1; else dovecot >/dev/null 2>&1; fi

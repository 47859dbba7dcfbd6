#!/usr/bin/env bash
# Starts the mail servers for TalmeFen's mail commands on loopback: aiosmtpd (SMTP, AUTH) and
# dovecot (POP3) on one Maildir, owned by the plain system user talmefenpost (dovecot serves no
# mail as root). Usage: start.sh DIR SMTP_PORT POP3_PORT USER PASSWORD; stop: kill the PIDs in DIR/pids.
set -eu
dir=$1 smtp=$2 pop3=$3 user=$4 pass=$5
here=$(cd "$(dirname "$0")" && pwd)
id talmefenpost >/dev/null 2>&1 || useradd --system --no-create-home --shell /usr/sbin/nologin talmefenpost
mkdir -p "$dir/Maildir/cur" "$dir/Maildir/new" "$dir/Maildir/tmp" "$dir/run"
cp "$here/smtpd.py" "$dir/"
chown -R talmefenpost: "$dir/Maildir"
echo "$user:{PLAIN}$pass" > "$dir/passwd"
cat > "$dir/dovecot.conf" <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = $dir/run
state_dir = $dir/run
log_path = $dir/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
auth_failure_delay = 0
first_valid_uid = 1
mail_location = maildir:$dir/Maildir
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = scheme=PLAIN $dir/passwd
}
userdb {
  driver = static
  args = uid=talmefenpost gid=talmefenpost home=$dir
}
service pop3-login {
  inet_listener pop3 {
    port = $pop3
  }
}
service anvil {
  chroot =
}
service pop3-login {
  chroot =
}
CONF
/usr/sbin/dovecot -c "$dir/dovecot.conf"
setpriv --reuid=talmefenpost --regid=talmefenpost --clear-groups /usr/bin/python3 "$dir/smtpd.py" "$smtp" "$dir/Maildir" "$user" "$pass" > "$dir/smtpd.log" 2>&1 &
# dovecot writes its pid file only after it has gone to the background
for i in $(seq 100); do [ -s "$dir/run/master.pid" ] && break; sleep 0.1; done
echo "$! $(cat "$dir/run/master.pid")" > "$dir/pids"

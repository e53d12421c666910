#!/usr/bin/env bash
# Starts the local IMAP server (dovecot) in DIR for the IMAP, Gmail and Yahoo jobs.
#   start.sh DIR USER:PASSWORD ...
# Makes a self-signed certificate for localhost / 127.0.0.1 and DIR/bundle.pem (the system bundle plus that
# certificate, for SSL_CERT_FILE), the users' passwd-file and maildirs (DIR/mail/USER/Maildir), starts
# dovecot in the foreground in the background, writes its pid to DIR/dovecot.pid and waits for port 993.
# Stop it with: kill $(cat DIR/dovecot.pid)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=$1; shift
mkdir -p "$dir/run" "$dir/mail"
chmod 755 "$dir"
uid=$(id -u dovecot); gid=$(id -g dovecot)
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=localhost" -keyout "$dir/key.pem" -out "$dir/cert.pem" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "basicConstraints=critical,CA:TRUE" 2>/dev/null
cat /etc/ssl/certs/ca-certificates.crt "$dir/cert.pem" > "$dir/bundle.pem"
: > "$dir/passwd"
for user in "$@"; do
    echo "${user%%:*}:{PLAIN}${user#*:}:$uid:$gid::$dir/mail/${user%%:*}::" >> "$dir/passwd"
done
chown -R "$uid:$gid" "$dir/mail"
sed -e "s#@DIR@#$dir#g" -e "s#@UID@#$uid#g" "$here/dovecot.conf" > "$dir/dovecot.conf"
dovecot -F -c "$dir/dovecot.conf" > "$dir/dovecot.out" 2>&1 &
echo $! > "$dir/dovecot.pid"
for _ in $(seq 1 50); do
    (exec 3<>/dev/tcp/127.0.0.1/993) 2>/dev/null && exit 0
    sleep 0.2
done
cat "$dir/dovecot.out" "$dir/dovecot.log" >&2 || true
exit 1

#!/usr/bin/env bash
# Starts the stand-in for Microsoft sign-in and Graph (stubs/cloud) on https://localhost:5443 with DIR as
# its data folder (layout: top of Program.cs).
#   start.sh DIR [LIFETIME_SECONDS]      (access token lifetime, default 3600; fractions allowed)
# Makes a self-signed certificate for localhost / 127.0.0.1 and DIR/bundle.pem (the system bundle plus that
# certificate, for SSL_CERT_FILE), builds the project if its dll is missing, starts it in the background
# (output in DIR/cloud.log), writes its pid to DIR/cloud.pid and waits until it answers.
# Stop it with: kill $(cat DIR/cloud.pid)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
dir=$(cd "$1" && pwd)
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=localhost" -keyout "$dir/key.pem" -out "$dir/cert.pem" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "basicConstraints=critical,CA:TRUE" 2>/dev/null
cat /etc/ssl/certs/ca-certificates.crt "$dir/cert.pem" > "$dir/bundle.pem"
dll="$here/bin/Debug/net10.0/cloud.dll"
[ -f "$dll" ] || dotnet build "$here/cloud.csproj" -nologo -v q >&2
dotnet "$dll" "$dir" "${2:-3600}" > "$dir/cloud.log" 2>&1 &
echo $! > "$dir/cloud.pid"
for _ in $(seq 1 100); do
    curl -s -o /dev/null --cacert "$dir/bundle.pem" https://localhost:5443/ && exit 0
    sleep 0.2
done
cat "$dir/cloud.log" >&2
exit 1

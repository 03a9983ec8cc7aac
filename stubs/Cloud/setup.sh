#!/usr/bin/env bash
# Stand-in for the vendor cloud: one-time machine setup, as root (.ci/run runs it; run it by hand
# before starting stubs/Cloud). The host names the app's code fixes point at 127.0.0.1 in
# /etc/hosts, and one self-signed certificate covering them (and 127.0.0.1, for the
# AWS_ENDPOINT_URL_* settings) is made with openssl into /etc/veldafen-cloud/ and trusted through
# the system store (.NET on Linux reads it through OpenSSL). The private key stays on the machine.
set -euo pipefail
hosts="sso.lightingvendor.example iot-endpoint.example veldafen-firmware-prod.s3.amazonaws.com"
dir=/etc/veldafen-cloud

for host in $hosts; do
  grep -qE "^127\.0\.0\.1\s+$host\$" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done

if [ ! -f $dir/cloud.crt ]; then
  mkdir -p $dir
  san="IP:127.0.0.1$(printf ',DNS:%s' $hosts)"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Veldafen cloud stand-in" \
    -keyout $dir/cloud.key -out $dir/cloud.crt -addext "subjectAltName=$san" 2>/dev/null
fi
if ! cmp -s $dir/cloud.crt /usr/local/share/ca-certificates/veldafen-cloud.crt; then
  cp $dir/cloud.crt /usr/local/share/ca-certificates/veldafen-cloud.crt
  update-ca-certificates >/dev/null
fi

#!/usr/bin/env bash
# Part of the server stand-in: makes (once) a loopback TLS certificate for stubs/Server in .cert/,
# and a CA bundle (the system bundle plus that certificate) for SSL_CERT_FILE, so that .NET on
# Linux trusts the server without loosening any check. Run it, or source it to export
# SSL_CERT_FILE, FENDAVIK_SERVER_CERT and FENDAVIK_SERVER_KEY.
dir="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)/.cert"
mkdir -p "$dir"
if [ ! -s "$dir/cert.pem" ] || [ ! -s "$dir/key.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
        -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" \
        -addext "basicConstraints=critical,CA:TRUE" \
        -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null || { echo "openssl failed" >&2; return 1 2>/dev/null || exit 1; }
fi
cat /etc/ssl/certs/ca-certificates.crt "$dir/cert.pem" > "$dir/bundle.pem"
export SSL_CERT_FILE="$dir/bundle.pem" FENDAVIK_SERVER_CERT="$dir/cert.pem" FENDAVIK_SERVER_KEY="$dir/key.pem"
echo "SSL_CERT_FILE=$SSL_CERT_FILE"
echo "FENDAVIK_SERVER_CERT=$FENDAVIK_SERVER_CERT"
echo "FENDAVIK_SERVER_KEY=$FENDAVIK_SERVER_KEY"

#!/usr/bin/env bash
# Builds everything and runs all the tests. The tests start the server stand-in on a free
# loopback port with a loopback certificate that SSL_CERT_FILE makes trusted.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v openssl >/dev/null || [ ! -s /etc/ssl/certs/ca-certificates.crt ]; then
    apt-get update -qq && apt-get install -y -qq openssl ca-certificates >/dev/null
fi
source stubs/Server/cert.sh >/dev/null
dotnet test tests/FendaVik.Tests "$@"

#!/usr/bin/env bash
# Starts the back-office server stand-in on https://127.0.0.1:5443 and then the app on the phone
# stand-in, which reads the user's commands from standard input. Settings after the command go to
# the phone (see stubs/Device/Program.cs); FENDAVIK_PORT picks another server port.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v openssl >/dev/null || [ ! -s /etc/ssl/certs/ca-certificates.crt ]; then
    apt-get update -qq && apt-get install -y -qq openssl ca-certificates >/dev/null
fi
source stubs/Server/cert.sh >/dev/null
port="${FENDAVIK_PORT:-5443}"
dotnet build -v q -nologo stubs/Server >/dev/null
dotnet build -v q -nologo stubs/Device >/dev/null
dotnet run --no-build --project stubs/Server -- --Port "$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 1 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.1
done
echo "Server stand-in: type https://127.0.0.1:$port as the server (users ana/ana123, ben/ben123, cleo/cleo123)."
dotnet run --no-build --project stubs/Device -- "$@"

#!/usr/bin/env bash
# Builds everything, starts the stand-in server (stubs/SxGateway) on a free loopback port with
# fresh keys, runs the tests under Mono against it, and stops the server whatever the outcome.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build SxPay.slnx
eval "$(bash stubs/keys.sh)"
log=$(mktemp)
dotnet stubs/SxGateway/bin/Debug/net10.0/SxGateway.dll --urls http://127.0.0.1:0 >"$log" 2>&1 &
pid=$!
trap 'kill $pid 2>/dev/null; rm -f "$log"' EXIT
for _ in $(seq 100); do
    SXPAY_URL=$(grep -o -m 1 'http://127\.0\.0\.1:[0-9]*' "$log" || true)
    [ -n "$SXPAY_URL" ] && break
    sleep 0.2
done
[ -n "$SXPAY_URL" ] || { cat "$log"; echo "the stand-in server did not start" >&2; exit 1; }
export SXPAY_URL
dotnet test tests --no-build

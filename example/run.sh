#!/usr/bin/env bash
# Builds everything, starts the SQL Server stand-in with the schema loaded, runs the example against
# it and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo
log=$(mktemp)
mono stubs/SqlServerStandIn/bin/Debug/net48/SqlServerStandIn.exe --port 14330 --schema src/Database/schema.sql >"$log" 2>&1 </dev/null &
pid=$!
trap 'kill $pid 2>/dev/null || true; rm -f "$log"' EXIT
for _ in $(seq 1 100); do
  grep -q "listening" "$log" && break
  kill -0 $pid 2>/dev/null || { cat "$log"; exit 1; }
  sleep 0.2
done
mono example/bin/Debug/net48/Example.exe

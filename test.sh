#!/bin/bash
# Builds, starts the program on a port of its own (TEST_PORT, 8090 unless set) over a copy of src/
# with a new database, runs the tests over HTTP and stops the program whatever the result.
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
dotnet build tests -v q -nologo
export PORT=${TEST_PORT:-8090} APP_ROOT=$(mktemp -d)
cp -r src/. "$APP_ROOT"
rm -f "$APP_ROOT"/App_Data/*.db "$APP_ROOT"/App_Data/*.log
setsid ./start.sh > "$APP_ROOT/start.log" 2>&1 &
host=$!
trap 'kill -- -$host; rm -rf "$APP_ROOT"' EXIT
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Dictionary.Tests.dll

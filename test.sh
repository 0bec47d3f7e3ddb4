#!/usr/bin/env bash
# Installs what is missing (Debian's mono-complete, xvfb and sqlite3), builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v sqlite3 >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb sqlite3
fi
dotnet build CarManager.slnx
MONO_IOMAP=all xvfb-run -a dotnet test tests/SYLERO.CarManager.Tests --no-build

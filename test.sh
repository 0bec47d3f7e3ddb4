#!/usr/bin/env bash
# Installs what is missing (Debian's mono-complete and xvfb), builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb
fi
dotnet build CarManager.slnx
MONO_IOMAP=all xvfb-run -a dotnet test tests/SYLERO.CarManager.Tests --no-build

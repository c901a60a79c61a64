#!/usr/bin/env bash
# Builds everything, starts the back-end stand-in, runs the tests under Xvfb and stops it again.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests -c Release -v q --nologo
source stubs/BackendApi/serve.sh
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test tests -c Release --no-build --nologo

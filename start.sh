#!/usr/bin/env bash
# Builds the program, starts the back-end stand-in on localhost, then the report screen: ./start.sh 1,Pivot
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src -c Release -v q --nologo
source stubs/BackendApi/serve.sh
mono src/bin/Release/net48/SYRAREX.Winform.exe "$@"

#!/usr/bin/env bash
# Starts the program (stubs/Player) together with the local server (stubs/Servers); commands on stdin.
set -e
cd "$(dirname "$0")"
dotnet build stubs/Player/Player.csproj -v q -nologo >&2
export UNITY_PERSISTENT_DATA_PATH="${UNITY_PERSISTENT_DATA_PATH:-$HOME/.map-tool}"
exec dotnet stubs/Player/bin/Debug/net10.0/Player.dll --with-server="${PORT:-5080}"

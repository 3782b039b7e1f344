#!/usr/bin/env bash
# Starts the game's server stand-in on 127.0.0.1, then the game (typed commands on standard input).
set -euo pipefail
cd "$(dirname "$0")"
export GAME_SERVER="${GAME_SERVER:-http://127.0.0.1:${GAME_SERVER_PORT:-8090}}"
export GAME_SMTP_SSL="${GAME_SMTP_SSL:-false}"
dotnet build stubs/Player/Player.csproj -v q -nologo >&2
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"

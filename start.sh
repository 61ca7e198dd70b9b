#!/usr/bin/env bash
# Starts the game as a player does, with the recommended-games server stand-in from stubs/
# answering the game's requests for that server (through http_proxy). Arguments go to the game.
set -e
cd "$(dirname "$0")"
port="${RECOMMEND_PORT:-8642}"
dotnet build -v q -nologo 002_DoodleDash/DoodleDash.csproj
dotnet stubs/bin/Debug/net10.0/Stubs.dll "$port" &
server=$!
trap 'kill $server' EXIT
http_proxy="http://127.0.0.1:$port" dotnet 002_DoodleDash/bin/Debug/net10.0/DoodleDash.dll "$@"

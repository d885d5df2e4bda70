#!/usr/bin/env bash
# The start: the server stand-in in the background, then the example host with the console
# player (commands from standard input; see the README). Extra arguments go to the example.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.sln -v q -nologo >&2
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --settings stubs/Server/settings.json > /tmp/clawgame-server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/18081) 2>/dev/null && break
  sleep 0.2
done
GAME_HOSTS="$PWD/example/hosts" dotnet example/bin/Debug/net10.0/Example.dll "$@"

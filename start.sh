#!/usr/bin/env bash
# Starts UpdateRunner against the stand-ins in stubs/: the update server on 127.0.0.1 and the AUClient stand-in,
# in a fresh run folder whose ClientUpdateStatus.xml records the given version.
# Usage: bash start.sh <language> <major.minor.build>   (needs a display: under Xvfb, prefix xvfb-run -a)
set -e
cd "$(dirname "$0")"
port=${PORT:-8765}
run=$(mktemp -d)
dotnet build src/UpdateRunner.csproj -o "$run" >/dev/null
dotnet build stubs/AUClient/AUClient.csproj -o "$run" >/dev/null
printf '<?xml version="1.0" encoding="utf-8"?>\n<configuration>\n  <appSettings>\n    <add key="UpdatePath" value="http://127.0.0.1:%s/" />\n  </appSettings>\n</configuration>\n' "$port" > "$run/UpdateRunner.exe.config"
cp "$run/UpdateRunner.exe.config" "$run/AUClient.exe.config"
printf '<?xml version="1.0" encoding="utf-8"?>\n<ClientUpdateStatus>\n  <ApplicationVersion>%s</ApplicationVersion>\n</ClientUpdateStatus>\n' "$2" > "$run/ClientUpdateStatus.xml"
python3 -m http.server "$port" --bind 127.0.0.1 --directory stubs/updateserver >/dev/null 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 1
cd "$run"
echo "run folder: $run"
mono UpdateRunner.exe "$1" "$2"

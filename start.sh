#!/usr/bin/env bash
# Starts stubs/TransitApi on 127.0.0.1:$PORT (5080) and the app in stubs/PhoneHost through it; commands come from standard input.
set -e
cd "$(dirname "$0")"
port=${PORT:-5080}
dotnet build -v q --nologo stubs/TransitApi >&2
dotnet build -v q --nologo stubs/PhoneHost >&2
dotnet stubs/TransitApi/bin/Debug/net10.0/TransitApi.dll "http://127.0.0.1:$port" &
trap "kill $!" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll

#!/usr/bin/env bash
# Starts eBorne against the MG server stand-in (stubs/mgserver) on 127.0.0.1, on a copy of its
# sample data; the scanner stand-in reads scans from this terminal, one a line ("EAN13 4006381333931").
set -e
cd "$(dirname "$0")"
port=8089  # as in stubs/params.txt
dotnet build src/eBorne.csproj -nologo -v q
app=src/bin/Debug/net48
[ -f $app/params.txt ] || cp stubs/params.txt $app/params.txt
data=$(mktemp -d)
cp -r stubs/mgserver/data/. "$data"
python3 stubs/mgserver/mgserver.py "$port" "$data" borne borne &
pids=$!
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :77 -screen 0 640x480x24 -nolisten tcp &
    pids="$pids $!"
    export DISPLAY=:77
fi
trap 'kill $pids 2>/dev/null' EXIT
sleep 1
cd $app
MONO_IOMAP=all mono eBorne.exe

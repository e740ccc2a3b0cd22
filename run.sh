#!/usr/bin/env bash
# Starts the program on the stand-ins: builds it, lays out a working copy of the sample company
# and of the service-desk data in run/ (kept between starts; delete run/ to start afresh), starts
# the service-desk and SQL Server stand-ins at the ports of the INI, then the window.
# "./run.sh auto" makes the automatic run instead.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo src/Selrevik/Sage50CanadaSync >/dev/null
out=src/Selrevik/Sage50CanadaSync/bin/Debug/net48
ini=$out/Sage50UKSync.ini
mkdir -p run
[ -d run/Company ] || cp -r stubs/SampleCompany run/Company
[ -f run/halo.json ] || cp stubs/halo-server/data.json run/halo.json
halo_port=$(sed -n 's/^HaloInstanceURL=.*:\([0-9]*\).*/\1/p' "$ini")
sql=$(sed -n 's/^SQLConnection=//p' "$ini")
setting() { echo "$sql" | tr ';' '\n' | sed -n "s/^$1=//p"; }
python3 stubs/halo-server/server.py "$halo_port" run/halo.json &
servers=$!
python3 stubs/tds-server/server.py "$(setting 'Data Source' | cut -d, -f2)" "$(setting 'User ID')" "$(setting Password)" stubs/tds-server/halo.sql &
servers="$servers $!"
trap 'kill $servers 2>/dev/null' EXIT
sleep 1
cd run
MONO_IOMAP=all mono "../$out/Sage50CanadaSync.exe" "$@"

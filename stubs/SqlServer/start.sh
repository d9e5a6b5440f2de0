#!/usr/bin/env bash
# Starts the SQL Server stand-in (see Program.cs for its settings), building it first if needed.
# Example: stubs/SqlServer/start.sh --port 1433 --db /tmp/GallalinNFC.db
set -e
here="$(cd "$(dirname "$0")" && pwd)"
[ -f "$here/bin/Debug/SqlServerStandIn.exe" ] || dotnet build "$here/SqlServerStandIn.csproj" >&2
exec mono "$here/bin/Debug/SqlServerStandIn.exe" "$@"

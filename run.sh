#!/usr/bin/env bash
# Builds everything, then: "test" runs the tests; "start" starts the platform stand-in and the
# WinForms client FenraDex with a config that points it at the stand-in.
set -e
cd "$(dirname "$0")"
dotnet build NorvoVia.slnx -nologo -v q
export LD_LIBRARY_PATH="$PWD/stubs/winspool${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export WINSPOOL_DIR="${WINSPOOL_DIR:-$PWD/stubs/winspool/spool}"
mkdir -p "$WINSPOOL_DIR"
case "$1" in
  test)
    xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
    ;;
  start)
    # the stand-in on ports 18001 (PosP) and 18002 (web), then the client with its settings
    mono stubs/PlatformStandIn/bin/Debug/net48/PlatformStandIn.exe 18001 18002 api &
    trap 'kill $!' EXIT
    cp -n stubs/PlatformStandIn/FenraDex.User.config 003_FenraDex/bin/Debug/net48/User.config
    if [ -z "$DISPLAY" ]; then xvfb-run -a mono 003_FenraDex/bin/Debug/net48/FenraDex.exe; else mono 003_FenraDex/bin/Debug/net48/FenraDex.exe; fi
    ;;
esac

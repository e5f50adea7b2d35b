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
    # the client (on an Xvfb display where there is none) with settings that point it at the
    # stand-in, then the stand-in on ports 18001 (PosP) and 18002 (web) in the foreground
    cp -n stubs/PlatformStandIn/FenraDex.User.config FenraDex/bin/Debug/net48/User.config
    if [ -z "$DISPLAY" ]; then
      [ -e /tmp/.X99-lock ] || Xvfb :99 -screen 0 1024x768x24 &
      export DISPLAY=:99
    fi
    if (exec 3<>/dev/tcp/127.0.0.1/18002) 2>/dev/null; then
      # the stand-in runs already: only the client, as a second start on Windows would show it
      exec mono FenraDex/bin/Debug/net48/FenraDex.exe
    fi
    mono FenraDex/bin/Debug/net48/FenraDex.exe &
    exec mono stubs/PlatformStandIn/bin/Debug/net48/PlatformStandIn.exe 18001 18002 api
    ;;
esac

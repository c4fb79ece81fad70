#!/usr/bin/env bash
# Builds every part and the stand-ins, then runs the tests under Mono on an X display.
# Starts Xvfb when no DISPLAY is set, and leaves the dock stand-in running.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
if [ -f stubs/Makefile ]; then
	make -s -C stubs
	export LD_LIBRARY_PATH="$ROOT/stubs/build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
fi
if [ -z "${DISPLAY:-}" ]; then
	export DISPLAY=:99
	# A killed Xvfb leaves its lock and socket behind: only a live lock holder counts.
	if ! kill -0 "$(tr -d ' ' </tmp/.X99-lock 2>/dev/null)" 2>/dev/null; then
		rm -f /tmp/xvfb-ready
		Xvfb "$DISPLAY" -screen 0 1280x1024x24 -displayfd 3 3>/tmp/xvfb-ready >/dev/null 2>&1 &
		for _ in $(seq 100); do [ -s /tmp/xvfb-ready ] && break; sleep 0.1; done
	fi
fi
dotnet build ObjectDock.slnx
# The tests start their own dock stand-in (and wait until no other's window is left): the one
# the last run left running, its id in /tmp/dockstandin.pid, ends first.
PID=$(cat /tmp/dockstandin.pid 2>/dev/null || true)
if [ "$(cat /proc/$PID/comm 2>/dev/null)" = dockstandin ]; then
	kill "$PID"
fi
dotnet test ObjectDock.slnx --no-build
# A dock stand-in printing to /tmp/dockstandin.log is left running for the start commands.
if [ -x stubs/build/dockstandin ]; then
	(stubs/build/dockstandin stubs/dock/settings.txt >/tmp/dockstandin.log 2>&1 & echo $! >/tmp/dockstandin.pid)
fi

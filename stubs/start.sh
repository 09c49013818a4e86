#!/bin/bash
# Starts the radio-module stand-in (stubs/XBeeModule), a serial line to it (socat + pty, with the
# LD_PRELOAD library from stubs/serial) and then the program, or with --settings the settings example.
# Usage: bash stubs/start.sh [--api] [--series1] [--settings]     (needs an X display)
set -e
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SERIAL=/tmp/zigbee-serial
EXE="$ROOT/src/bin/Debug/net48/ZigBeeExplorer.exe"
MODULE_ARGS=()
for arg in "$@"; do
    case "$arg" in
        --api|--series1) MODULE_ARGS+=("$arg") ;;
        --settings) EXE="$ROOT/examples/SettingsDialogHost/bin/Debug/net48/SettingsDialogHost.exe" ;;
        *) echo "usage: bash stubs/start.sh [--api] [--series1] [--settings]" >&2; exit 2 ;;
    esac
done
if [ -z "$DISPLAY" ]; then
    echo "No DISPLAY: run it under xvfb-run -a bash stubs/start.sh $*" >&2
    exit 1
fi

PIDS=()
cleanup() { for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done; }
trap cleanup EXIT
trap 'exit 130' INT TERM

dotnet build "$ROOT/ZigBeeExplorer.sln"
mkdir -p "$ROOT/stubs/serial/bin"
LIB="$ROOT/stubs/serial/bin/libptyioctl.so"
gcc -shared -fPIC -O2 -o "$LIB" "$ROOT/stubs/serial/ptyioctl.c" -ldl

OUT="$(mktemp /tmp/zigbee-module.XXXXXX)"
mono "$ROOT/stubs/XBeeModule/bin/Debug/net48/XBeeModule.exe" 0 "${MODULE_ARGS[@]}" > "$OUT" &
PIDS+=($!)
PORT=
for i in $(seq 100); do
    PORT="$(head -n 1 "$OUT")"
    [ -n "$PORT" ] && break
    sleep 0.1
done
rm -f "$OUT"
[ -n "$PORT" ] || { echo "the module stand-in did not start" >&2; exit 1; }

# socat connects to the module when the pty is opened (wait-slave) and ends when it is closed;
# the loop makes a new pty each time, so the module's one connection is free for a TCP link
# while the serial port is closed.
(
    trap 'kill $SOCAT 2>/dev/null; exit 0' TERM
    while true; do
        socat pty,link="$SERIAL",raw,echo=0,wait-slave tcp:127.0.0.1:"$PORT" &
        SOCAT=$!
        wait $SOCAT || sleep 0.5
    done
) &
PIDS+=($!)
sleep 0.3

echo "Module stand-in: ${MODULE_ARGS[*]:-transparent (AT) mode, Series 2}"
echo "Serial port: $SERIAL (any baud rate)"
echo "TCP: host 127.0.0.1, port $PORT"
LD_PRELOAD="$LIB" MONO_IOMAP=all mono "$EXE"

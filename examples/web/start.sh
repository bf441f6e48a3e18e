#!/usr/bin/env bash
# Builds the library into bin/ and serves this example at http://127.0.0.1:$PORT/ (default 8080):
# fastcgi-mono-server4 runs the pages behind nginx, with nginx.conf of this folder. Run files
# and logs go to $RUN (default /tmp/chartcontrol-web-$PORT). "start.sh stop" stops both.
set -euo pipefail
DIR=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
RUN=${RUN:-${TMPDIR:-/tmp}/chartcontrol-web-$PORT}

stop() {
    if [ -f "$RUN/nginx.pid" ]; then nginx -p "$RUN/" -c "$RUN/nginx.conf" -e "$RUN/error.log" -s stop || true; fi
    if [ -f "$RUN/fastcgi.pid" ]; then kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true; fi
    rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid" "$RUN/fastcgi.sock"
}
if [ "${1:-}" = stop ]; then stop; exit 0; fi

dotnet build "$DIR/../../src/ChartControl.csproj" -o "$DIR/bin" -nologo -v q
mkdir -p "$RUN"
stop

nohup fastcgi-mono-server4 --applications="/:$DIR" --socket="unix:$RUN/fastcgi.sock" \
    --logfile="$RUN/fastcgi.log" >"$RUN/fastcgi.out" 2>&1 </dev/null &
echo $! >"$RUN/fastcgi.pid"
for i in $(seq 1 100); do [ -S "$RUN/fastcgi.sock" ] && break; sleep 0.2; done
[ -S "$RUN/fastcgi.sock" ] || { echo "fastcgi-mono-server4 did not start, see $RUN/fastcgi.out"; exit 1; }

if [ "$(id -u)" = 0 ]; then user="s|__USER__|root|"; else user="/__USER__/d"; fi
sed -e "$user" -e "s|__PORT__|$PORT|" -e "s|__DIR__|$DIR|" -e "s|__RUN__|$RUN|" "$DIR/nginx.conf" >"$RUN/nginx.conf"
nginx -p "$RUN/" -c "$RUN/nginx.conf" -e "$RUN/error.log"
echo "Open http://127.0.0.1:$PORT/ ; stop with: PORT=$PORT $0 stop"

#!/usr/bin/env bash
# Starts the program here: the SQL Server stand-in with the sample data, fastcgi-mono-server4 behind nginx,
# all on 127.0.0.1, and prints the login page address. Ctrl-C (or ending this script) stops them.
set -euo pipefail
DB_PORT=14330      # SQL Server stand-in; web.config's connection strings point here
FCGI_PORT=9030     # fastcgi-mono-server4
WEB_PORT=8080      # nginx: the address to open
RUN=/tmp/prepay-run
cd "$(dirname "$0")/.."
ROOT=$PWD
WEBROOT=$ROOT/PrePay.Web

scripts/install.sh
[ -d "$WEBROOT/bin" ] || dotnet build PrePay.Web/PrePay.Web.csproj -nologo -v q
rm -rf "$RUN" && mkdir -p "$RUN/data"
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null; true' EXIT

python3 stubs/sqlserver/server.py --port $DB_PORT --data "$RUN/data" \
  --db "TSB=$ROOT/database/schema.sql,$ROOT/stubs/sqlserver/sample.sql" --db "OldAcc=$ROOT/stubs/sqlserver/oldacc.sql" \
  > "$RUN/sqlserver.log" 2>&1 &
pids+=($!)
for _ in $(seq 100); do grep -q listening "$RUN/sqlserver.log" && break; sleep 0.2; done
grep -q listening "$RUN/sqlserver.log" || { cat "$RUN/sqlserver.log"; exit 1; }

fastcgi-mono-server4 --applications=/:"$WEBROOT" --socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
pids+=($!)
sed -e "s|@RUN@|$RUN|g" -e "s|@WEB_PORT@|$WEB_PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" -e "s|@WEBROOT@|$WEBROOT|g" \
  scripts/nginx.conf > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN" -e "$RUN/nginx-error.log"

echo "PrePay is running (logs in $RUN). Log in at: http://127.0.0.1:$WEB_PORT/Login.aspx"
echo "then open e.g. http://127.0.0.1:$WEB_PORT/FrmPrePay_tsbPrePay/index.aspx?MenuID=M001 (mod 1) or ?MenuID=M002 (mod 2)"
wait "${pids[@]}"

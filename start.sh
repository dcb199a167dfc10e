#!/usr/bin/env bash
# Starts the back office on 127.0.0.1: PostgreSQL with a fresh database loaded from db/, the SQL Server
# stand-in (stubs/SqlServer), fastcgi-mono-server4 serving src/ and nginx in front. `bash start.sh stop` stops them.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=${RUN_DIR:-/tmp/backoffice-run}
PG_PORT=${PG_PORT:-54329} TDS_PORT=14330 FCGI_PORT=${FCGI_PORT:-9010} HTTP_PORT=${HTTP_PORT:-8080}
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | tail -n 1)
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

stop() {
    for name in nginx mono sqlserver; do
        if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
    done
    if [ -f "$RUN/pgdata/postmaster.pid" ]; then as_postgres "$PGBIN/pg_ctl" -D "$RUN/pgdata" -m fast -w stop >/dev/null || true; fi
}
wait_port() { for _ in $(seq 100); do (echo >"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }

stop
[ "${1:-}" = stop ] && exit 0
rm -rf "$RUN" && mkdir -p "$RUN/pgdata" /tmp/backoffice-sqlfiles
[ "$(id -u)" = 0 ] && chown postgres "$RUN/pgdata"
as_postgres "$PGBIN/initdb" -D "$RUN/pgdata" -U postgres --auth=trust >"$RUN/initdb.log"
as_postgres "$PGBIN/pg_ctl" -D "$RUN/pgdata" -o "-p $PG_PORT -k /tmp -c listen_addresses=127.0.0.1" -l "$RUN/pgdata/postgres.log" -w start >/dev/null
psql -q -h 127.0.0.1 -p "$PG_PORT" -U postgres -c "create database backoffice" postgres
for f in db/*.sql; do psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PG_PORT" -U postgres -d backoffice -f "$f"; done

dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$TDS_PORT" "Host=127.0.0.1;Port=$PG_PORT;Username=postgres;Database=backoffice" >"$RUN/sqlserver.log" 2>&1 &
echo $! >"$RUN/sqlserver.pid"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:"$FCGI_PORT" >"$RUN/mono.log" 2>&1 &
echo $! >"$RUN/mono.pid"
cat >"$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid.nginx;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi; proxy_temp_path $RUN/proxy; uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $ROOT/src;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" &
echo $! >"$RUN/nginx.pid"
wait_port "$TDS_PORT" && wait_port "$FCGI_PORT" && wait_port "$HTTP_PORT"
BASE="http://127.0.0.1:$HTTP_PORT"
echo "Back office at $BASE (logs in $RUN):"
echo "  $BASE/ConvertToLocalCurrency.aspx"
echo "  $BASE/FXCMRatePopup.aspx?id=Add"
echo "  $BASE/Fo_ExchProductsDetails.aspx?id=PRODUCT_ID&Type=FUTURE"
echo "  $BASE/productdetails.aspx?productid=PRODUCT_ID&seriesid=SERIES_ID"
echo "  $BASE/Tradesiframe.aspx"

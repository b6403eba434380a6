# Shared steps of scripts/test and scripts/start (sourced): build, PostgreSQL, the host.
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN=$ROOT/.run
PGVER=15
mkdir -p "$RUN"

build() {
    (cd "$ROOT" && dotnet build SalesQuote.csproj -nologo -v q -clp:NoSummary && dotnet build tests/SalesQuote.Tests.csproj -nologo -v q -clp:NoSummary)
}

pg_start() {
    [ -d /etc/postgresql/$PGVER/main ] || pg_createcluster $PGVER main
    pg_ctlcluster $PGVER main status >/dev/null 2>&1 || pg_ctlcluster $PGVER main start
    for i in $(seq 30); do runuser -u postgres -- psql -qAtc "select 1" >/dev/null 2>&1 && break; sleep 1; done
    runuser -u postgres -- psql -qAtc "select 1 from pg_roles where rolname='salesquote'" | grep -q 1 ||
        runuser -u postgres -- psql -qc "create role salesquote login superuser password 'salesquote'"
}

db_exists() {
    runuser -u postgres -- psql -qAtc "select 1 from pg_database where datname='dberp'" | grep -q 1
}

db_load() {
    runuser -u postgres -- psql -qc "drop database if exists dberp" &&
    runuser -u postgres -- psql -qc "create database dberp owner salesquote encoding 'UTF8' template template0" || return 1
    for f in stubs/tsql.sql db/schema.sql db/seed.sql; do
        [ -f "$ROOT/$f" ] || continue
        PGPASSWORD=salesquote psql -q -h 127.0.0.1 -U salesquote -d dberp -v ON_ERROR_STOP=1 -f "$ROOT/$f" >/dev/null || { echo "loading $f failed"; return 1; }
    done
}

host_start() {
    host_stop
    mkdir -p "$RUN/tmp"
    sed -e "s#ROOT#$ROOT#g" -e "s#RUN#$RUN#g" "$ROOT/scripts/nginx.conf" > "$RUN/nginx.conf"
    (cd "$ROOT" && MONO_IOMAP=all exec setsid fastcgi-mono-server4 /applications=/:"$ROOT"/ /socket=tcp:127.0.0.1:9000 /printlog=True) \
        > "$RUN/fastcgi.log" 2>&1 < /dev/null &
    echo $! > "$RUN/fastcgi.pid"
    setsid nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 < /dev/null &
    for i in $(seq 120); do
        code=$(curl -s -o /dev/null -w '%{http_code}' --max-time 60 http://127.0.0.1:8080/)
        [ "$code" = 200 ] && return 0
        sleep 1
    done
    echo "the host does not answer (last status $code); see $RUN/fastcgi.log"; return 1
}

host_stop() {
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
    [ -f "$RUN/fastcgi.pid" ] && kill -- -"$(cat "$RUN/fastcgi.pid")" 2>/dev/null
    pkill -f "fastcgi-mono-server4.*$ROOT" 2>/dev/null
    rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
    sleep 1
}

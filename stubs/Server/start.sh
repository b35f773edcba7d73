#!/bin/sh
# Starts the server stand-in on loopback: MariaDB (data in stubs/Server/data/db, seeded from seed.sql on first start) and Server.exe (key=value arguments override Server.ini); "start.sh stop" stops both.
DIR=$(cd "$(dirname "$0")" && pwd)
D=$DIR/data
RUN=$D/run
EXE=$DIR/bin/Debug/Server.exe
DBPORT=$(sed -n 's/^dbport=//p' "$DIR/Server.ini")
export LANG=C.UTF-8

if [ "$1" = "stop" ]; then
  for F in server mysqld; do
    [ -f "$RUN/$F.pid" ] || continue
    P=$(cat "$RUN/$F.pid")
    kill "$P" 2>/dev/null
    while kill -0 "$P" 2>/dev/null; do sleep 0.2; done
  done
  rm -f "$RUN/server.pid"
  exit 0
fi

mkdir -p "$RUN" "$D/store"
if [ ! -d "$D/db/mysql" ]; then
  mariadb-install-db --no-defaults --datadir="$D/db" --user="$(id -un)" --auth-root-authentication-method=normal \
    --skip-test-db >"$RUN/install.log" 2>&1 || { cat "$RUN/install.log"; exit 1; }
  NEW=1
fi
if ! mariadb-admin --no-defaults --socket="$RUN/mysqld.sock" -u root ping >/dev/null 2>&1; then
  /usr/sbin/mariadbd --no-defaults --datadir="$D/db" --bind-address=127.0.0.1 --port="$DBPORT" --socket="$RUN/mysqld.sock" \
    --pid-file="$RUN/mysqld.pid" --log-error="$RUN/mysqld.log" --skip-name-resolve --user="$(id -un)" >>"$RUN/mysqld.log" 2>&1 &
  for i in $(seq 60); do
    mariadb-admin --no-defaults --socket="$RUN/mysqld.sock" -u root ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
if [ -n "$NEW" ]; then
  mariadb --no-defaults --socket="$RUN/mysqld.sock" -u root <"$DIR/seed.sql" || exit 1
  cp -R "$DIR/seedstore/." "$D/store/"
fi

[ -f "$EXE" ] || dotnet build "$DIR/Server.csproj" >"$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
if [ -f "$RUN/server.pid" ] && kill -0 "$(cat "$RUN/server.pid")" 2>/dev/null; then exit 0; fi
mono "$EXE" store="$D/store" "$@" >"$RUN/server.log" 2>&1 &
echo $! >"$RUN/server.pid"
HTTPPORT=$(sed -n 's/^httpport=//p' "$DIR/Server.ini")
for i in $(seq 30); do
  curl -s -o /dev/null "http://127.0.0.1:$HTTPPORT/" && exit 0
  sleep 1
done
cat "$RUN/server.log"
exit 1

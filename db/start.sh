#!/usr/bin/env bash
# Starts the project's MariaDB in Oracle mode on 127.0.0.1 (port $PORT, 3407 unless set), creates
# its data folder once, creates the account the settings name and (re)loads the schema.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-3407}
DATA=$PWD/data
SOCK=$DATA/mariadb.sock
USER_OPT=()
[ "$(id -u)" = 0 ] && USER_OPT=(--user=root)
if [ ! -d "$DATA/mysql" ]; then
  mariadb-install-db --no-defaults --datadir="$DATA" --lower-case-table-names=1 "${USER_OPT[@]}" >/dev/null
fi
sql() { mariadb --no-defaults --socket="$SOCK" -uroot "$@"; }
if ! sql -e 'select 1' >/dev/null 2>&1; then
  mariadbd --no-defaults --datadir="$DATA" --socket="$SOCK" --port="$PORT" --bind-address=127.0.0.1 \
    --sql-mode=ORACLE --lower-case-table-names=1 --character-set-server=utf8mb4 "${USER_OPT[@]}" >"$DATA/server.log" 2>&1 &
  for _ in $(seq 60); do sql -e 'select 1' >/dev/null 2>&1 && break; sleep 1; done
fi
sql -e "CREATE USER IF NOT EXISTS 'beltelio'@'127.0.0.1' IDENTIFIED BY 'beltelio';
        GRANT ALL PRIVILEGES ON *.* TO 'beltelio'@'127.0.0.1';"
sql < schema.sql
sql < ../stubs/OracleClient/oracle.sql

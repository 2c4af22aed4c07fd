#!/usr/bin/env bash
# Installs MariaDB (Debian's mariadb-server) when missing, starts it on 127.0.0.1,
# creates the database and its user, and loads every db/*.sql. Re-runnable; with --fresh the
# database is dropped first, so that every table is made anew.
set -e
cd "$(dirname "$0")"
DB=mirolix_core
if ! command -v mariadbd >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -q
    apt-get install -y -q mariadb-server mariadb-client
fi
if ! mariadb-admin ping --silent 2>/dev/null; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld 2>/dev/null || true
    [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
    (mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 >/tmp/mariadb.log 2>&1 &)
    for i in $(seq 1 60); do
        mariadb-admin ping --silent 2>/dev/null && break
        sleep 1
    done
    mariadb-admin ping --silent
fi
if [ "$1" = "--fresh" ]; then
    mariadb -u root -e "DROP DATABASE IF EXISTS $DB"
fi
mariadb -u root <<SQL
CREATE DATABASE IF NOT EXISTS $DB CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'mirolix'@'127.0.0.1' IDENTIFIED BY 'mirolix';
CREATE USER IF NOT EXISTS 'mirolix'@'localhost' IDENTIFIED BY 'mirolix';
GRANT ALL PRIVILEGES ON $DB.* TO 'mirolix'@'127.0.0.1';
GRANT ALL PRIVILEGES ON $DB.* TO 'mirolix'@'localhost';
GRANT SELECT ON mysql.proc TO 'mirolix'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
for f in *.sql; do
    mariadb -u root "$DB" < "$f"
done
echo "MariaDB ready: database $DB on 127.0.0.1:3306"

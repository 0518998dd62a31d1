#!/bin/bash
# Sets up what InverterEdge talks to on a Debian 12 machine: MariaDB (host datamysql),
# mosquitto on 127.0.0.1:1883, the log folder and the database. Run as root; safe to rerun.
set -e
cd "$(dirname "$0")"
PW='<SQL_ROOT_PASSWORD>'
DB=inverteredge_v4_0_0
SCHEMA=src/$DB.sql

missing=""
for p in mariadb-server mariadb-client mosquitto; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

grep -qw datamysql /etc/hosts || echo "127.0.0.1 datamysql" >> /etc/hosts
mkdir -p /mnt/InverterEdge/20_log

if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
  mariadb-admin ping >/dev/null 2>&1 || { echo "MariaDB did not start" >&2; exit 1; }
fi

if mariadb -uroot -e 'SELECT 1' >/dev/null 2>&1; then
  sql() { mariadb -uroot "$@"; }
else
  sql() { mariadb -uroot -p"$PW" -h127.0.0.1 "$@"; }
fi

sql <<EOF
ALTER USER 'root'@'localhost' IDENTIFIED VIA unix_socket OR mysql_native_password USING PASSWORD('$PW');
CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY '$PW';
ALTER USER 'root'@'127.0.0.1' IDENTIFIED BY '$PW';
GRANT ALL PRIVILEGES ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
FLUSH PRIVILEGES;
CREATE DATABASE IF NOT EXISTS \`$DB\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
EOF
[ -f "$SCHEMA" ] && sql "$DB" < "$SCHEMA"

if ! (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null; then
  cat > /etc/mosquitto/inverteredge.conf <<EOF
listener 1883 127.0.0.1
allow_anonymous true
EOF
  mosquitto -d -c /etc/mosquitto/inverteredge.conf
  for i in $(seq 20); do (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null && break; sleep 0.5; done
fi

mariadb -uroot -p"$PW" -hdatamysql -e "SELECT COUNT(*) AS tables_in_$DB FROM information_schema.tables WHERE table_schema='$DB'"
(exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null && echo "mosquitto listening on 127.0.0.1:1883"

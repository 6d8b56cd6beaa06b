#!/usr/bin/env bash
# Gets the local PostgreSQL ready for the tests and the example: starts Debian's PostgreSQL 15
# cluster (installing it when missing), creates the role and database detailgrid on localhost,
# and loads db/schema.sql afresh.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql
fi
pg_lsclusters -h | grep -q "^15 main " || pg_createcluster 15 main
# The cluster may be down, starting, or left with a stale pid file: (re)start it until it accepts.
for i in $(seq 30); do
    pg_isready -q && break
    if ! pg_ctlcluster 15 main status >/dev/null || [ "$i" = 10 ]; then
        pg_ctlcluster 15 main restart || true
    fi
    sleep 1
done
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
SELECT 'CREATE ROLE detailgrid LOGIN PASSWORD ''detailgrid''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'detailgrid')\gexec
SELECT 'CREATE DATABASE detailgrid OWNER detailgrid' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'detailgrid')\gexec
SQL
PGPASSWORD=detailgrid PGOPTIONS="-c client_min_messages=warning" psql -q -v ON_ERROR_STOP=1 -h localhost -U detailgrid -d detailgrid -f schema.sql

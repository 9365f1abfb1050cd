#!/bin/bash
# Starts the PostgreSQL 15 that the example and the tests use, installing it from Debian's packages
# when it is missing, and makes the password and the database of BACKEND_CONNECTION's default.
# Running it again does no harm. Run it as root.
set -e
if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
runuser -u postgres -- psql -q -c "ALTER USER postgres PASSWORD 'postgres'"
runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'backend'" | grep -q 1 \
    || runuser -u postgres -- createdb backend

#!/usr/bin/env bash
# Stand-in for the parking system's database server (SQL Server in its home): PostgreSQL from Debian's packages,
# with role and database estacionamento and the schema of stubs/estacionamento.sql. Run as root.
set -e
if ! command -v pg_ctlcluster > /dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
read versao cluster resto < <( pg_lsclusters -h | head -n 1 )
pg_ctlcluster "$versao" "$cluster" status > /dev/null || pg_ctlcluster "$versao" "$cluster" start
if [ -z "$( runuser -u postgres -- psql -tAc "select 1 from pg_roles where rolname = 'estacionamento'" )" ]; then
    runuser -u postgres -- psql -c "create role estacionamento login password 'estacionamento'"
    runuser -u postgres -- createdb -O estacionamento estacionamento
    PGPASSWORD=estacionamento psql -h localhost -U estacionamento -d estacionamento -f "$( dirname "$0" )/estacionamento.sql"
fi

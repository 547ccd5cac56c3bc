#!/usr/bin/env bash
# Compila, sobe um PostgreSQL descartável em 127.0.0.1, carrega o schema e roda os testes.
set -euo pipefail
cd "$(dirname "$0")"

# initdb recusa root: como root, o servidor roda com o usuário postgres.
comoPostgres()
{
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

dotnet build
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
dados=$(mktemp -d)
[ "$(id -u)" = 0 ] && chown postgres "$dados"

export PGHOST=127.0.0.1 PGPORT=${PGPORT:-55432} PGDATABASE=backend PGUSER=postgres PGPASSWORD=senha_teste
echo "$PGPASSWORD" > "$dados/senha"
chmod 644 "$dados/senha"
comoPostgres "$bin/initdb" -D "$dados/pg" -U "$PGUSER" --pwfile="$dados/senha" -A scram-sha-256 >/dev/null
trap 'comoPostgres "$bin/pg_ctl" -D "$dados/pg" -m fast stop >/dev/null; rm -rf "$dados"' EXIT
comoPostgres "$bin/pg_ctl" -D "$dados/pg" -l "$dados/pg.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $PGPORT -k $dados" start >/dev/null

psql -q -d postgres -c "CREATE DATABASE $PGDATABASE"
psql -q -v ON_ERROR_STOP=1 -f Dao/sql/schema.sql
dotnet test --no-build

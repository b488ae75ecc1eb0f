#!/usr/bin/env bash
# Installs the Debian packages the project lacks, builds it, then starts it or runs its tests.
#   ./run.sh start   MariaDB, the partner's stand-in, fastcgi-mono-server4 and nginx on http://127.0.0.1:8080/;
#                    Ctrl-C stops all that it started
#   ./run.sh test    the same in the background, then the tests; stops it all at the end
set -eu
root=$(cd "$(dirname "$0")" && pwd)
state="$root/.run"
export MONO_IOMAP=all
started_db=""

setup() {
    local missing="" package
    for package in mono-devel mono-fastcgi-server4 nginx-light mariadb-server openssl curl; do
        dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
    done
    if [ -n "$missing" ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
    fi
    dotnet build "$root/src"
    dotnet build "$root/stubs/PartnerServer"
}

stop() {
    kill $(jobs -p) 2>/dev/null || true
    wait 2>/dev/null || true
    if [ -n "$started_db" ]; then service mariadb stop; fi
}

# wait_for URL [curl option]: until the URL answers (with -f, answers without an error).
wait_for() {
    local i
    for i in $(seq 120); do
        curl -s -o /dev/null ${2:-} "$1" && return 0
        sleep 1
    done
    echo "no answer from $1" >&2
    return 1
}

start() {
    if ! service mariadb status >/dev/null 2>&1; then
        service mariadb start
        started_db=1
    fi
    trap stop EXIT
    mariadb -u root < "$root/src/App_Data/TagDetails.sql"
    mkdir -p "$state/nginx" "$state/tmp"
    mono "$root/stubs/PartnerServer/bin/PartnerServer.exe" http://127.0.0.1:8081/ &
    (cd "$root/src" && TMPDIR="$state/tmp" exec fastcgi-mono-server4 --applications=/:"$root/src" --socket=tcp:127.0.0.1:9000) &
    nginx -p "$state/nginx/" -c "$root/host/nginx.conf" &
    wait_for http://127.0.0.1:8081/
    wait_for http://127.0.0.1:8080/ -f
    echo "Serving http://127.0.0.1:8080/"
}

case "${1:-}" in
    start)
        setup
        start
        wait
        ;;
    test)
        setup
        start
        dotnet test "$root/tests"
        ;;
    *)
        echo "usage: $0 start|test" >&2
        exit 2
        ;;
esac

#!/usr/bin/env bash
# Mimero: builds, lays out and serves its sites, or runs the tests.
#   ./run.sh test   install what is missing, build everything, run the tests (exit code is theirs)
#   ./run.sh cms    serve the CMS (001_web) from build/cms
#   ./run.sh blog   serve the Blog (003_Code) with its installer (002_Install) from build/blog
# Settings (environment):
#   MIMERO_HTTP_PORT  the site's address is http://127.0.0.1:PORT/ (cms 8080, blog 8081)
#   MIMERO_SITE_DIR   the laid-out site (build/cms, build/blog); kept between runs, it holds what the site writes
#   MIMERO_RUN_DIR    generated nginx config, sockets and logs (build/run/cms, build/run/blog)
#   MIMERO_SQL_PORT   the SQL Server stand-in's port on 127.0.0.1 (1433)
#   MIMERO_SQL_DATA   the stand-in's data folder (build/data)
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
OUT="$ROOT/build/out"

install_missing() {
    local missing=()
    dpkg -s mono-complete >/dev/null 2>&1 || missing+=(mono-complete)
    dpkg -s mono-fastcgi-server4 >/dev/null 2>&1 || missing+=(mono-fastcgi-server4)
    command -v nginx >/dev/null 2>&1 || [ -x /usr/sbin/nginx ] || missing+=(nginx-light)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update -q
        DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${missing[@]}"
    fi
}

build() {
    mkdir -p "$ROOT/build"
    # one build at a time: both sites may be started together
    (
        flock 9
        for project in 003_Code/Mimero.Blog.csproj 002_Install/Mimero.Install.csproj stubs/SqlServer/SqlServer.csproj; do
            dotnet build "$ROOT/$project" -c Release -nologo -v q -clp:ErrorsOnly --disable-build-servers
        done
    ) 9>"$ROOT/build/.build.lock"
}

listening() {
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

wait_for_port() {
    for _ in $(seq 1 300); do
        listening "$1" && return 0
        sleep 0.2
    done
    echo "nothing is listening on port $1; see $RUN" >&2
    return 1
}

layout() {
    if [ ! -d "$SITE" ]; then
        mkdir -p "$SITE"
        if [ "$NAME" = cms ]; then
            cp -r "$ROOT/001_web/site/." "$SITE/"
            mkdir -p "$SITE/UploadFile/InfoFile" "$SITE/UploadFile/DataBase"
            if [ "$SQL_PORT" != 1433 ]; then
                sed -i "s|<DbHostIP>127.0.0.1</DbHostIP>|<DbHostIP>127.0.0.1,$SQL_PORT</DbHostIP>|" "$SITE/Mimero.config"
            fi
        else
            cp -r "$ROOT/003_Code/site/." "$ROOT/002_Install/site/." "$SITE/"
            mkdir -p "$SITE/UploadFile/DiaryFile" "$SITE/UploadFile/DataBase"
        fi
    fi
    mkdir -p "$SITE/bin"
    cp "$OUT/Mimero.CMS/Release/Mimero.CMS.dll" "$OUT/FredCK.FCKeditorV2/Release/FredCK.FCKeditorV2.dll" "$SITE/bin/"
    if [ "$NAME" = blog ]; then
        cp "$OUT/Mimero.Blog/Release/Mimero.Blog.dll" "$SITE/bin/"
        # the installer removes itself when it is done
        if [ -d "$SITE/Install" ]; then cp "$OUT/Mimero.Install/Release/Mimero.Install.dll" "$SITE/bin/"; fi
    fi
}

PIDS=()
stop() {
    for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done
    wait 2>/dev/null || true
}

serve() {
    NAME=$1
    local default_port=8080
    [ "$NAME" = blog ] && default_port=8081
    HTTP_PORT=${MIMERO_HTTP_PORT:-$default_port}
    SITE=$(realpath -m "${MIMERO_SITE_DIR:-$ROOT/build/$NAME}")
    RUN=$(realpath -m "${MIMERO_RUN_DIR:-$ROOT/build/run/$NAME}")
    SQL_PORT=${MIMERO_SQL_PORT:-1433}
    SQL_DATA=$(realpath -m "${MIMERO_SQL_DATA:-$ROOT/build/data}")
    build
    layout
    mkdir -p "$RUN/tmp"
    trap stop EXIT
    trap 'exit 130' INT TERM

    if ! listening "$SQL_PORT"; then
        dotnet "$OUT/SqlServer/Release/net10.0/SqlServer.dll" --port "$SQL_PORT" --data "$SQL_DATA" \
            --user sa --password mimero --init "MimeroCMS=$ROOT/001_web/sql/Mimero.CMS.sql" >"$RUN/sqlserver.log" 2>&1 &
        PIDS+=($!)
        wait_for_port "$SQL_PORT"
    fi

    rm -f "$RUN/fastcgi.sock"
    # Mono unloads the application in the middle of the request that changes Web.config (the installer's
    # check writes it), so its file watcher is off: run.sh refreshes bin/ before it starts the server.
    MONO_MANAGED_WATCHER=disabled fastcgi-mono-server4 /applications="/:$SITE" /socket="unix:$RUN/fastcgi.sock" \
        /logfile="$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 &
    PIDS+=($!)

    local user_line=""
    [ "$(id -u)" = 0 ] && user_line="user root;"
    cat >"$RUN/nginx.conf" <<EOF
$user_line
worker_processes 1;
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
    include /etc/nginx/mime.types;
    default_type application/octet-stream;
    access_log off;
    charset utf-8;
    client_max_body_size 20m;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $SITE;
        index index.html index.htm Default.aspx;
        location / { try_files \$uri \$uri/ @mono; }
        # a page whose file is gone (the installer removes itself) is not found, as under IIS; handlers such as
        # WebResource.axd have no file
        location ~* \.(aspx|ashx|asmx)$ { if (!-f \$request_filename) { return 404; } try_files /nonexistent @mono; }
        location ~* \.(axd|config)$ { try_files /nonexistent @mono; }
        location ^~ /bin/ { return 404; }
        location @mono {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$RUN/fastcgi.sock;
        }
    }
}
EOF
    for _ in $(seq 1 100); do [ -S "$RUN/fastcgi.sock" ] && break; sleep 0.2; done
    "$(command -v nginx || echo /usr/sbin/nginx)" -e "$RUN/nginx-error.log" -p "$RUN" -c "$RUN/nginx.conf" &
    PIDS+=($!)
    wait_for_port "$HTTP_PORT"
    echo "Mimero $NAME: http://127.0.0.1:$HTTP_PORT/ (site $SITE, logs $RUN)"
    wait
}

case "${1:-}" in
    test)
        install_missing
        build
        set +e
        dotnet test "$ROOT/tests/Mimero.Tests.csproj" -nologo 2>&1 | tee "$ROOT/build/test.log"
        status=${PIPESTATUS[0]}
        summary=$(grep -E "(Passed|Failed)!? +- Failed: " "$ROOT/build/test.log" | tail -1)
        failed=$(sed -nE 's/.*Failed: +([0-9]+).*/\1/p' <<<"$summary")
        passed=$(sed -nE 's/.*Passed: +([0-9]+).*/\1/p' <<<"$summary")
        echo "${passed:-0} passed, ${failed:-0} failed"
        exit "$status"
        ;;
    cms | blog)
        serve "$1"
        ;;
    *)
        echo "usage: $0 test|cms|blog" >&2
        exit 2
        ;;
esac

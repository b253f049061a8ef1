#!/bin/bash
# Builds where needed and serves src/ (or APP_ROOT) through mono-fastcgi-server4 behind nginx on
# 127.0.0.1:PORT (8080 unless set), in the foreground until stopped.
set -e
cd "$(dirname "$0")"
port=${PORT:-8080}
root=${APP_ROOT:-$PWD/src}
run=$(mktemp -d)
dotnet build src -v q -nologo
cat > "$run/nginx.conf" <<CONF
daemon off;
master_process off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_max_body_size 16m;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    scgi_temp_path $run/scgi;
    uwsgi_temp_path $run/uwsgi;
    server {
        listen 127.0.0.1:$port;
        root $root;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF
(cd "$root" && exec fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$((port + 1))) &
trap "kill $! 2>/dev/null; rm -rf '$run'" EXIT
echo "Serving http://127.0.0.1:$port/Index.aspx"
nginx -c "$run/nginx.conf" -p "$run"

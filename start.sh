#!/bin/bash
# Starts the program's services in the background, each with its pid in run/; "./start.sh stop" ends them.
cd "$(dirname "$0")"
root=$(pwd)
mkdir -p run
if [ "$1" = stop ]; then
    for name in nginx fastcgi sqlserver; do
        [ -f run/$name.pid ] && kill "$(cat run/$name.pid)" 2>/dev/null
        rm -f run/$name.pid
    done
    exit 0
fi
# wait_for PORT: returns once something answers on 127.0.0.1:PORT
wait_for() {
    for i in $(seq 150); do
        (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
        sleep 0.2
    done
    echo "nothing answers on port $1" >&2
    exit 1
}

mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 14330 run/northwind.db Northwind.Data/northwind.sql > run/sqlserver.log 2>&1 &
echo $! > run/sqlserver.pid
wait_for 14330
echo "SQL Server stand-in on 127.0.0.1:14330 (run/northwind.db)"

fastcgi-mono-server4 /applications=/:"$root/Northwind.Web.Service" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
wait_for 9000

cat > run/nginx.conf <<CONF
daemon off;
pid $root/run/nginx.run.pid;
error_log $root/run/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $root/run/nginx-body;
    server {
        listen 127.0.0.1:8080;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -p "$root/run" -c "$root/run/nginx.conf" &
echo $! > run/nginx.pid
wait_for 8080
# The first request compiles the handlers; the site is up once it answers.
for i in $(seq 150); do
    curl -sf 'http://127.0.0.1:8080/_AdminLoginService.ashx?method=GetOnLineUser' > /dev/null && break
    sleep 0.4
done
echo "Site on http://127.0.0.1:8080/"

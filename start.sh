#!/bin/bash
# Starts the program's services in the background, each with its pid in run/; "./start.sh stop" ends them.
cd "$(dirname "$0")"
mkdir -p run
if [ "$1" = stop ]; then
    for name in sqlserver; do
        [ -f run/$name.pid ] && kill "$(cat run/$name.pid)" 2>/dev/null
        rm -f run/$name.pid
    done
    exit 0
fi
# wait_for PORT: returns once something answers on 127.0.0.1:PORT
wait_for() {
    for i in $(seq 100); do
        (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
        sleep 0.2
    done
    echo "nothing answers on port $1" >&2
    exit 1
}
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 14330 run/northwind.db 004_NorthwindData/northwind.sql > run/sqlserver.log 2>&1 &
echo $! > run/sqlserver.pid
wait_for 14330
echo "SQL Server stand-in on 127.0.0.1:14330 (run/northwind.db)"

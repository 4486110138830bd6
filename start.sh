#!/usr/bin/env bash
# Builds the services, starts the database, the Mono FastCGI host and nginx; the services then answer
# at http://127.0.0.1:8080/<path>.asmx, for example /ErrorOrder/ErrorOrderService.asmx?wsdl.
set -e
cd "$(dirname "$0")"
dotnet build
bash db/start.sh
mkdir -p run
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 >run/fastcgi.log 2>&1 &
nginx -p "$PWD/" -e run/error.log -c "$PWD/nginx.conf"

#!/bin/bash
# 启动示例站点 http://127.0.0.1:PORT/ (默认 8080), 前台运行; Ctrl-C 或 SIGTERM 停止两个服务器.
# 用法: bash example/serve.sh [PORT]   (NOBUILD=1: 不编译, 使用 example/bin 中已有的 DLL)
set -e
SITE=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-8080}
FCGI=$((PORT + 1))
if [ -z "$NOBUILD" ]; then
  dotnet build "$SITE/../src" -nologo -v q -o "$SITE/bin"
fi
RUN=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM
cat > "$RUN/nginx.conf" <<CONF
daemon off;
user $(id -un) $(id -gn);
pid $RUN/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_max_body_size 10m;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI;
    }
  }
}
CONF
fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:$FCGI &
nginx -p "$RUN" -c "$RUN/nginx.conf" &
echo "http://127.0.0.1:$PORT/manager/login.aspx"
wait

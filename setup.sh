#!/bin/bash
# Installs the Debian packages the build, the programs and the tests need (only those missing).
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v xvfb-run >/dev/null || need="$need xvfb xauth"
[ -e /usr/share/fonts/truetype/wqy/wqy-zenhei.ttc ] || need="$need fonts-wqy-zenhei"
[ -x /usr/sbin/mariadbd ] || need="$need mariadb-server"
[ -e /usr/include/jpeglib.h ] || need="$need libjpeg62-turbo-dev"
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need
fi

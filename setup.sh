#!/usr/bin/env bash
# Sets up Infinite OCR on Debian and then, as asked, runs its tests or starts it:
#   bash setup.sh         install what is missing, start MariaDB and RabbitMQ, load the schema, build,
#                         lay out the working folder run/
#   bash setup.sh test    the same, then every test under Xvfb
#   bash setup.sh start   the same, then the program in the working folder run/
set -euo pipefail
cd "$(dirname "$0")"

packages="mono-devel libmono-system-windows-forms4.0-cil libgdiplus libmono-system-messaging4.0-cil
  libmono-messaging-rabbitmq4.0-cil libmono-rabbitmq4.0-cil mariadb-server rabbitmq-server
  liblept5 libtesseract5 xvfb xauth xdotool"
if ! dpkg -s $packages > /dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages
fi

# MariaDB stands in for the MySQL server; root gets the password of the code's connection string.
service mariadb start
mysql -e "ALTER USER root@localhost IDENTIFIED VIA mysql_native_password USING PASSWORD('YOUR_PASSWORD') OR unix_socket"
mysql < src/Tesseract_OCR/schema.sql

# RabbitMQ carries Mono's System.Messaging in place of MSMQ.
rabbitmqctl status > /dev/null 2>&1 || rabbitmq-server -detached
for attempt in $(seq 30); do rabbitmqctl await_startup > /dev/null 2>&1 && break; sleep 2; done

# English data that the legacy engine (EngineMode.TesseractOnly) can load.
data=src/Tesseract_OCR/tessdata/eng.traineddata
if [ ! -s $data ]; then
  mkdir -p "$(dirname $data)"
  tarball=$(cd /tmp && npm pack @tesseract.js-data/eng@1.0.0 --silent)
  tar -xzOf "/tmp/$tarball" package/4.0.0/eng.traineddata.gz | gunzip > $data
fi

dotnet build Tesseract_OCR.sln

# Mono runs C:\ProgramData\MyInf\proImgEnhancer.exe as /ProgramData/MyInf/proImgEnhancer.exe.
install -D stubs/proImgEnhancer.exe /ProgramData/MyInf/proImgEnhancer.exe

# The working folder run/: system.txt, the screenshot folder, both tessdata folders and the batch
# pass's copy folder, each under the literal name that Mono gives the code's Windows path.
mkdir -p run/C:/ProgramData/MyInf/tessdata run/tessdata 'run/C:\Infinite\Alarm' 'run/alarm\Alarm'
[ -f run/system.txt ] || cp src/Tesseract_OCR/system.txt run/
ln -sf "$PWD/$data" run/tessdata/
ln -sf "$PWD/$data" run/C:/ProgramData/MyInf/tessdata/

case "${1:-}" in
  test)
    timeout 900 xvfb-run -a dotnet test Tesseract_OCR.sln ;;
  start)
    cd run
    if [ -n "${DISPLAY:-}" ]; then
      mono ../src/Tesseract_OCR/bin/Debug/net48/Tesseract_OCR.exe
    else
      xvfb-run -a mono ../src/Tesseract_OCR/bin/Debug/net48/Tesseract_OCR.exe
    fi ;;
esac

#!/usr/bin/env bash
# The README's test command: builds the solution, starts what the tests talk to on this machine
# (snmpd and the SQL Server stand-in on loopback, a CUPS queue, the rasapi32 stand-in) and runs all
# tests under Xvfb, then prints "N passed, N failed". Arguments go to dotnet test (e.g. --filter NAME).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# snmpd on loopback only, the exporter address the SNMP jobs read
pkill -x snmpd 2>/dev/null || true
snmpd -C -c "$PWD/Tests/snmpd.conf" -p /tmp/nfc-snmpd.pid -Lf /tmp/nfc-snmpd.log
# a local printer queue (cups-pdf) for the desktop's Printers item
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd
for i in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.2; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
gcc -shared -fPIC -O2 -Wall -o stubs/rasapi32/librasapi32.so stubs/rasapi32/rasapi32.c
dotnet build NetflowCollector.slnx
# the SQL Server stand-in on 127.0.0.1:1433, a fresh database each run
[ -f /tmp/nfc-standin.pid ] && kill "$(cat /tmp/nfc-standin.pid)" 2>/dev/null || true
rm -f /tmp/nfc-ci.db
mono stubs/SqlServer/bin/Debug/SqlServerStandIn.exe --port 1433 --db /tmp/nfc-ci.db > /tmp/nfc-standin.log 2>&1 &
echo $! > /tmp/nfc-standin.pid
# Xvfb on a display it finds free itself (-displayfd), for the desktop tests
rm -f /tmp/nfc-xvfb.display
Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>/tmp/nfc-xvfb.display >/tmp/nfc-xvfb.log 2>&1 &
echo $! > /tmp/nfc-xvfb.pid
trap 'kill "$(cat /tmp/nfc-standin.pid)" "$(cat /tmp/nfc-xvfb.pid)" 2>/dev/null || true' EXIT
for i in $(seq 50); do grep -q listening /tmp/nfc-standin.log && break; sleep 0.2; done
for i in $(seq 150); do [ -s /tmp/nfc-xvfb.display ] && break; sleep 0.2; done
export DISPLAY=":$(cat /tmp/nfc-xvfb.display)"
echo "Xvfb on display $DISPLAY"
rc=0
dotnet test NetflowCollector.slnx --no-build "$@" 2>&1 | tee /tmp/nfc-test.log || rc=$?
grep -E "(Passed|Failed)! " /tmp/nfc-test.log | sed -E 's/.*Failed: +([0-9]+), Passed: +([0-9]+).*/\2 passed, \1 failed/'
[ "$rc" = 0 ] || { echo "Xvfb's log:"; tail -20 /tmp/nfc-xvfb.log; }
exit "$rc"

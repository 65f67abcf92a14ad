#!/usr/bin/env bash
# Installs what is missing, builds, and runs one part under Mono:
#   bash run.sh test     every test, ending with "N passed, N failed"
#   bash run.sh start    the configurator (CalneVex)
#   bash run.sh example  the LiveConnect stand-in and the library's example
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)

if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v cupsd >/dev/null || ! command -v xmessage >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libmono-system-windows-forms4.0-cil xvfb xauth x11-utils cups cups-client >/dev/null
fi
dotnet build GalviLio.slnx -nologo -v q
pgrep -x cupsd >/dev/null || cupsd
for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q 'is running' && break; sleep 0.2; done
install -m 755 stubs/GalviLioPrint/GalviLioPrint /etc/init.d/GalviLioPrint

# Paths with backslashes, and the Windows programs that the configurator starts, reach their stand-ins.
export MONO_IOMAP=all SystemRoot="$root/stubs/windows" PATH="$root/stubs/windows:$PATH"
display() {
  if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; fi
}

case "${1:-}" in
  start)
    display mono CalneVex/bin/Debug/net48/CalneVex.exe
    ;;
  test)
    packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
    results=$(mktemp)
    status=0
    display mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -parallel none -noappdomain -xml "$results" || status=$?
    attribute() { grep -o "<assembly [^>]*" "$results" | grep -o " $1=\"[0-9]*\"" | grep -o "[0-9]*" || echo 0; }
    echo "$(attribute passed) passed, $(( $(attribute failed) + $(attribute errors) )) failed"
    exit $status
    ;;
  example)
    # The stand-in hands each job out once, so it works on a copy of its data folder.
    port=${LIVECONNECT_PORT:-8443}
    work=$(mktemp -d)
    cp -r stubs/LiveConnect/data "$work/data"
    dotnet stubs/LiveConnect/bin/Debug/net10.0/LiveConnect.dll "$port" "$work/data" &
    server=$!
    trap 'kill $server' EXIT
    until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
    mono GalviLioConnect/example/bin/Debug/net48/Example.exe "127.0.0.1:$port" PS01 example-key "$work/jobs" scanner1
    echo "Jobs in the storage folder, and what the stand-in stored:"
    find "$work/jobs" "$work/data/jobs" "$work/data/galvilio/batches" -type f
    ;;
  *)
    echo "usage: bash run.sh test|start|example"
    exit 2
    ;;
esac

#!/usr/bin/env bash
# Builds LizardControls with its stand-ins (stubs/SqlServer, stubs/netapi32), starts the SQL
# Server stand-in on this machine, then `bash run.sh test` runs the tests under Xvfb and
# `bash run.sh example` starts the example; the stand-in stops when they end.
set -euo pipefail
cd "$(dirname "$0")"
top=$PWD
out=$top/build
what=${1:-test}

# Settings: the stand-in, the tests and the example all use these (loopback only).
export LIZARD_SERVER=${LIZARD_SERVER:-localhost}
export LIZARD_INSTANCE=${LIZARD_INSTANCE:-LIZARD}
export LIZARD_PORT=${LIZARD_PORT:-1433}
export LIZARD_LOGIN=${LIZARD_LOGIN:-lizard}
export LIZARD_PASSWORD=${LIZARD_PASSWORD:-Lizard#2026}
export MONO_REGISTRY_PATH=$out/registry
export MONO_IOMAP=all
export LD_LIBRARY_PATH=$out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}

mkdir -p "$out/catalogs"
dotnet build -nologo -v q stubs/SqlServer -o "$out/SqlServer"
gcc -shared -fPIC -O2 -o "$out/libnetapi32.so" stubs/netapi32/netapi32.c
if [ "$what" = test ]; then
  project=tests; catalogs=tests/*.sql
else
  project=example; catalogs=example/*.sql
fi
dotnet build -nologo -v q "$project"
rm -f "$out"/catalogs/*
cp $catalogs "$out/catalogs/"

"$out/SqlServer/SqlServer" --port "$LIZARD_PORT" --instance "$LIZARD_INSTANCE" --server "$LIZARD_SERVER" \
  --catalogs "$out/catalogs" --login "$LIZARD_LOGIN" --password "$LIZARD_PASSWORD" &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/"$LIZARD_PORT") 2>/dev/null && break; sleep 0.1; done

if [ "$what" = test ]; then
  runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
  status=0
  # A message box left open blocks a test for ever; the time limit turns that into a failure.
  xvfb-run -a timeout 900 mono "$runner" tests/bin/Debug/net48/LizardControls.Tests.dll -parallel none -noshadow \
    | tee "$out/tests.log" || status=$?
  totals=$(grep -E 'Total: [0-9]+' "$out/tests.log" | tail -1)
  n() { echo "$totals" | sed -E "s/.*$1: ([0-9]+).*/\1/"; }
  echo "$(( $(n Total) - $(n Failed) - $(n Errors) - $(n Skipped) )) passed, $(( $(n Failed) + $(n Errors) )) failed"
  exit $status
else
  mono example/bin/Debug/net48/LizardExample.exe
fi

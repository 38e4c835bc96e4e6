#!/usr/bin/env bash
# Installs what is needed, builds, starts the stand-ins and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)

packages=()
command -v mono >/dev/null || packages+=(mono-runtime mono-devel libmono-system-windows-forms4.0-cil libmono-system-web-services4.0-cil)
command -v xvfb-run >/dev/null || packages+=(xvfb)
command -v openssl >/dev/null || packages+=(openssl)
command -v node >/dev/null || packages+=(nodejs)
command -v npm >/dev/null || packages+=(npm)
if [ ${#packages[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update
  apt-get install -y "${packages[@]}"
fi
(cd stubs && npm ci --no-audit --no-fund)
dotnet build Backend.slnx -c Release

work=$(mktemp -d)
STANDIN_DIR="$work"
. stubs/start.sh
trap 'kill "${STANDIN_PIDS[@]}" 2>/dev/null || true' EXIT

runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472)/xunit.console.exe
set +e
(cd "$work" && MONO_IOMAP=all xvfb-run -a mono "$runner" "$root/tests/BackEnd.Tests/bin/Release/BackEnd.Tests.dll" -parallel none -noshadow -xml "$work/results.xml" "$@")
code=$?
set -e
if [ -f "$work/results.xml" ]; then
  total=$(grep -o '<assembly [^>]*' "$work/results.xml" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
  failed=$(grep -o '<assembly [^>]*' "$work/results.xml" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
  echo "$total passed, $failed failed"
else
  echo "0 passed, 1 failed"
  code=1
fi
exit $code

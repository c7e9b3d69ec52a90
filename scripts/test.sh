#!/usr/bin/env bash
# Installs what is missing, builds every part and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
scripts/install.sh
dotnet build PrePay.slnx -nologo -v q
dotnet build tests/PrePay.Tests/PrePay.Tests.csproj -nologo -v q
set +e
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/PrePay.Tests/bin/Debug/net48/PrePay.Tests.dll -noshadow -parallel none | tee /tmp/prepay-tests.log
rc=${PIPESTATUS[0]}
set -e
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/echo "tests: $((\1-\2-\3-\4)) passed, $((\2+\3)) failed, \4 skipped"/p' /tmp/prepay-tests.log | tail -1 | bash
exit $rc

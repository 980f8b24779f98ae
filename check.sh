#!/usr/bin/env bash
# Builds everything in the solution and runs all tests: the net10.0 tests with `dotnet test`,
# the net48 tests with xunit.runner.console under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build NorvoZo.sln -c Debug
dotnet test tests/NorvoZo.Tests -c Debug --no-build
if grep -q 'NorvoZo.Tests.Net48' NorvoZo.sln; then
  packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
  xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/NorvoZo.Tests.Net48/bin/Debug/net48/NorvoZo.Tests.Net48.dll -noshadow -parallel none
fi

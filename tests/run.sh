#!/usr/bin/env bash
# Builds everything and runs every test assembly under Mono with the xunit console runner.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build TaskQueue.slnx -nologo -v q
runner=$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe | head -1)
status=0
export MONO_IOMAP=all
mono "$runner" tests/*/bin/Debug/net48/*.Tests.dll -noshadow | tee /tmp/xunit.out || status=$?
# The closing line a reader of the run looks for.
awk '/Total:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t += $(i+1); if ($i == "Failed:" || $i == "Errors:") f += $(i+1) } }
     END { print (t - f) " passed, " f " failed" }' /tmp/xunit.out
exit $status

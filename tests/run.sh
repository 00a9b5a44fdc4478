#!/usr/bin/env bash
# Builds everything and runs the test assemblies under Mono with the xunit console runner: the
# server's tests first (they start the service in their own process), then the monitor's, which
# start the server as TaskQueueServer/start.sh does and need a display (xvfb-run without one).
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build TaskQueue.slnx -nologo -v q || exit 1
runner=$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe | head -1)
export MONO_IOMAP=all
display=()
[ -n "${DISPLAY:-}" ] || display=(xvfb-run -a -s "-screen 0 1024x768x24")
status=0
timeout 1200 mono "$runner" tests/TaskQueueServer.Tests/bin/Debug/net48/TaskQueueServer.Tests.dll -noshadow | tee /tmp/xunit.out || status=1
"${display[@]}" timeout 1200 mono "$runner" tests/TaskQueuePanel.Tests/bin/Debug/net48/TaskQueuePanel.Tests.dll -noshadow | tee -a /tmp/xunit.out || status=1
# The closing lines a reader of the run looks for: the failed tests' names, then the count.
grep '\[FAIL\]' /tmp/xunit.out
awk '/Total:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t += $(i+1); if ($i == "Failed:" || $i == "Errors:") f += $(i+1) } }
     END { print (t - f) " passed, " f " failed" }' /tmp/xunit.out
exit $status

#!/usr/bin/env bash
# Starts TaskQueueServer under Mono from its build folder; Ctrl+C stops it.
# It runs through a copy of the Mono runtime named TaskQueueServer, so that other programs find the
# process by that name. The plugin host and its plugins live under CommonFiles beside the exe.
set -euo pipefail
cd "$(dirname "$0")/bin/Debug/net48"
common="$PWD/CommonFiles"
cp -f "$(readlink -f "$(command -v mono)")" TaskQueueServer
export PATH="$common/Contoso/Services/TaskQueue/Plugins:$PATH"
exec env MONO_IOMAP=all "CommonProgramFiles=$common" "CommonProgramFiles(x86)=$common" ./TaskQueueServer TaskQueueServer.exe

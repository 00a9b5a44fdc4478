#!/usr/bin/env bash
# Starts the monitor from its build folder, where it reads its command templates. The server is
# started first (TaskQueueServer/start.sh) unless a process of that name runs, since the monitor
# looks for it by name. Without a display the monitor runs under xvfb-run.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
common="$here/../TaskQueueServer/bin/Debug/net48/CommonFiles"
if ! pgrep -x TaskQueueServer >/dev/null; then
  "$here/../TaskQueueServer/start.sh" > "${TMPDIR:-/tmp}/TaskQueueServer.log" 2>&1 &
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/54321) 2>/dev/null && break; sleep 0.2; done
fi
cd "$here/bin/Debug/net48"
run=(env MONO_IOMAP=all "CommonProgramFiles=$common" "CommonProgramFiles(x86)=$common" mono TaskQueuePanel.exe)
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1024x768x24" "${run[@]}"
fi
exec "${run[@]}"

#!/usr/bin/env bash
# STAND-IN start for the serial LED controller: socat makes a pseudo-terminal, links it as DIR/com7
# (the port the WMI data's "(COM7)" names; DIR is the service's working folder) and runs the
# emulator on its other end. The service must then run with LD_PRELOAD=<this folder>/libptyioctl.so.
# Usage: start.sh DIR   (stays in the foreground; the port may be closed and reopened)
here=$(cd "$(dirname "$0")" && pwd)
exec socat PTY,link="$1/com7",raw,echo=0,ignoreeof EXEC:"mono $here/SerialLedController.exe"

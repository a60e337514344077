#!/usr/bin/env bash
# Builds every part and runs the xunit tests under Xvfb (with the openbox window manager) with Mono; the last line counts them.
# The printer tests run in a process of their own: every page viewer of a process watches the printer.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build TeltevexKiosk.slnx -nologo -v q || exit 1
export MONO_IOMAP=all XDG_CONFIG_HOME="$(mktemp -d)"
log=$(mktemp)
rc=0
for run in "-noclass Teltevex.Tests.PrintTests" "-class Teltevex.Tests.PrintTests"; do
	timeout 1200 xvfb-run -a bash -c 'openbox >/dev/null 2>&1 & exec mono "$@"' mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
		tests/bin/Debug/net48/Teltevex.Tests.dll -noshadow -noappdomain $run "$@" | tee -a "$log"
	[ "${PIPESTATUS[0]}" = 0 ] || rc=1
done
grep -o "Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*" "$log" |
	awk -F'[:,] *' '{ p += $2 - $6 - $8; f += $6 + $4; s += $8 } END { print "tests: " p " passed, " f " failed, " s " skipped" }'
exit $rc

#!/usr/bin/env bash
# Builds every part and runs the xunit tests under Xvfb with Mono; the last line counts them.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build TeltevexKiosk.slnx -nologo -v q || exit 1
export MONO_IOMAP=all XDG_CONFIG_HOME="$(mktemp -d)"
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
	tests/bin/Debug/net48/Teltevex.Tests.dll -noshadow "$@" | tee /tmp/teltevex-tests.log
rc=${PIPESTATUS[0]}
grep -o "Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*" /tmp/teltevex-tests.log | tail -1 |
	awk -F'[:,] *' '{ print "tests: " ($2 - $6 - $8) " passed, " ($6 + $4) " failed, " $8 " skipped" }'
exit $rc

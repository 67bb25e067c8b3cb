#!/bin/bash
# Builds the stand-ins, the program and the tests, then runs the tests under Mono and Xvfb on the
# stand-ins of stubs/ (see README.md).
set -eo pipefail
cd "$(dirname "$0")"
make -s -C stubs
dotnet build -v q -nologo tests/HammerHeadV3XCustomerFWU.Tests
out=tests/HammerHeadV3XCustomerFWU.Tests/bin/Debug/net48
export MONO_IOMAP=all LD_LIBRARY_PATH="$PWD/stubs/bin" LD_PRELOAD="$PWD/stubs/bin/libkernel32.so"
set +e
# -noreset: Xvfb resets when its last client leaves, and drops a connection made meanwhile.
xvfb-run -a -s "-screen 0 1024x768x24 -noreset" mono "$out/xunit.console.exe" "$out/HammerHeadV3XCustomerFWU.Tests.dll" -noappdomain -parallel none "$@" | tee "$out/test.log"
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out/test.log" |
    awk '{ print "tests: " $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
exit $rc

#!/bin/bash
# Builds both projects and the tests, runs the tests under Mono, and prints "N passed, N failed".
cd "$(dirname "$0")"
export MONO_IOMAP=all
out=$(mktemp)
dotnet test tests/MITANIA.Tests/MITANIA.Tests.csproj 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
line=$(grep -E "(Passed|Failed)! +- Failed: +[0-9]+, Passed: +[0-9]+" "$out" | tail -1)
rm -f "$out"
if [ -z "$line" ]; then echo "0 passed, 0 failed"; echo "no test ran"; exit 1; fi
failed=$(echo "$line" | sed -E 's/.*Failed: +([0-9]+),.*/\1/')
passed=$(echo "$line" | sed -E 's/.*Passed: +([0-9]+),.*/\1/')
echo "$passed passed, $failed failed"
exit $rc

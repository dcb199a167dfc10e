#!/usr/bin/env bash
# Builds the application, the stand-ins and the tests, starts the stack (start.sh), runs the tests and stops the stack.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -v q stubs/SqlServer/SqlServer.csproj
dotnet build -v q src/BackOffice.csproj
dotnet build -v q tests/Tests.csproj
bash start.sh
trap 'bash start.sh stop' EXIT
set +e
dotnet test --no-build tests/Tests.csproj 2>&1 | tee /tmp/backoffice-tests.log
status=${PIPESTATUS[0]}
set -e
summary=$(grep -E "^(Passed|Failed)!" /tmp/backoffice-tests.log | tail -n 1)
echo "tests: $(echo "$summary" | sed -E 's/.*Passed: *([0-9]+).*/\1/') passed, $(echo "$summary" | sed -E 's/.*Failed: *([0-9]+).*/\1/') failed"
exit "$status"

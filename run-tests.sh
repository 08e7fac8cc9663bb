#!/bin/bash
# Builds the whole code base and runs every test under Mono (and Xvfb, for the windows).
# Extra arguments go to the xunit console runner, e.g. -class NORLETEC.Tests.ReportFileTests
set -e
cd "$(dirname "$0")"
dotnet build NORLETEC.slnx -c Debug -nologo -v q
export MONO_IOMAP=all
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$RUNNER" tests/NORLETEC.Tests/bin/Debug/net48/NORLETEC.Tests.dll -noshadow "$@"

#!/bin/bash
# Builds the plug-in, the stand-in and the tests, then runs the tests under Mono with an X display.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/TeklaApiDLL.Tests.csproj -c Release -nologo -v q
export MONO_IOMAP=all
status=0
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/TeklaApiDLL.Tests.dll -parallel none -noshadow -xml tests/bin/results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/results.xml").getroot().find("assembly")
print(f"{a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $status

#!/usr/bin/env bash
# Builds the whole solution, then runs the tests under Mono; ends with the line "N passed, N failed".
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build RFIDReaderTool.sln -c Debug -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
dll=tests/RFIDReaderTool.Tests/bin/Debug/net48/RFIDReaderTool.Tests.dll
set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" "$dll" -noappdomain -xml /tmp/rfidreadertool-tests.xml | tee /tmp/rfidreadertool-tests.log
rc=${PIPESTATUS[0]}
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('/tmp/rfidreadertool-tests.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors') or 0)} failed")
PY
exit $rc

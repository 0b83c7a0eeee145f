#!/usr/bin/env bash
# Builds the whole solution and runs every test: the README's test command.
set -euo pipefail
cd "$(dirname "$0")"
dotnet test Program.sln
# net48 WinForms tests: under Mono in a virtual display, by the console runner each test project carries,
# with a HOME of their own (Mono keeps its file dialogs' last folder and recent files there).
home=$(mktemp -d)
trap 'rm -rf "$home"' EXIT
for t in Evvitor.Config.Tests Evvitor.WinForms.Tests; do
  (cd "tests/$t/bin/Debug/net48" && HOME="$home" xvfb-run -a -s "-screen 0 1280x900x24" mono xunit.console.exe "$t.dll" -noappdomain -parallel none -nocolor </dev/null)
done

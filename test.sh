#!/usr/bin/env bash
# Builds the whole solution and runs every test: the README's test command.
set -euo pipefail
cd "$(dirname "$0")"
dotnet test Program.sln

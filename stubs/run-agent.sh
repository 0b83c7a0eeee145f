#!/usr/bin/env bash
# Start script for the agent service (007) on this machine, with what it needs from stubs/: a
# socat pseudo-terminal pair for the serial line, the controller stand-in (stubs/Controller) on one
# end, the agent's ComPort the other; the settings written into a registry store of its own
# (MONO_REGISTRY_PATH, the store the Registry replacement and Mono share), the databases and the log
# in a folder of their own. Ctrl+C or SIGTERM stops the service, then the stand-in and socat.
# Usage: stubs/run-agent.sh [folder, default ~/.evvitor-agent]
# Settings it writes: AgentDbFilePath, OdczytyDbFilePath, LoggerFilePath, ComPort, and CloudUrl,
# CloudClientId, CloudClientSecret: the cloud stand-in (stubs/Cloud) it starts on 127.0.0.1:8030
# with client "agent" and secret "secret", or $EVVITOR_CLOUD_URL, $EVVITOR_CLOUD_CLIENT_ID,
# $EVVITOR_CLOUD_CLIENT_SECRET when given (no stand-in is started for a given URL). The rest stays
# as saved, for example by 002, or the defaults.
set -euo pipefail
repo="$(cd "$(dirname "$0")/.." && pwd)"
home="$(mkdir -p "${1:-$HOME/.evvitor-agent}" && cd "${1:-$HOME/.evvitor-agent}" && pwd)"
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$home/registry}"
mkdir -p "$home/data" "$home/log" "$home/tty"

dotnet build -v q -nologo "$repo/stubs/Controller/Controller.csproj" >/dev/null
dotnet build -v q -nologo "$repo/007_EvvitorAgentService/Evvitor.Agent.Service.csproj" >/dev/null
dotnet build -v q -nologo "$repo/stubs/Cloud/Cloud.csproj" >/dev/null
cloud_id="${EVVITOR_CLOUD_CLIENT_ID:-agent}" cloud_secret="${EVVITOR_CLOUD_CLIENT_SECRET:-secret}"

python3 - "$MONO_REGISTRY_PATH/LocalMachine/software/evvitor/agent/values.xml" \
  AgentDbFilePath "$home/data/Evvitor.db" OdczytyDbFilePath "$home/data/Odczyty.db" \
  LoggerFilePath "$home/log/Log.txt" ComPort "$home/tty/agent" \
  CloudUrl "${EVVITOR_CLOUD_URL:-http://127.0.0.1:8030}" CloudClientId "$cloud_id" CloudClientSecret "$cloud_secret" <<'EOF'
import os, sys, xml.etree.ElementTree as ET
path, pairs = sys.argv[1], sys.argv[2:]
os.makedirs(os.path.dirname(path), exist_ok=True)
root = ET.parse(path).getroot() if os.path.exists(path) else ET.Element("values")
for name, text in zip(pairs[::2], pairs[1::2]):
    for old in [v for v in root.findall("value") if v.get("name") == name]:
        root.remove(old)
    ET.SubElement(root, "value", name=name, type="string").text = text
ET.ElementTree(root).write(path, encoding="unicode")
EOF

# They run in sessions of their own, away from the terminal's Ctrl+C, and are stopped here in
# turn: the service first, the line last.
pids=()
stop() { for ((i=${#pids[@]}-1; i>=0; i--)); do kill -TERM "${pids[i]}" 2>/dev/null && wait "${pids[i]}" 2>/dev/null || true; done; }
trap stop EXIT
trap 'exit 0' INT TERM

rm -f "$home/tty/ctl" "$home/tty/agent"
setsid socat pty,raw,echo=0,link="$home/tty/ctl" pty,raw,echo=0,link="$home/tty/agent" &
pids+=($!)
until [ -e "$home/tty/ctl" ] && [ -e "$home/tty/agent" ]; do sleep 0.1; done
setsid dotnet "$repo/stubs/Controller/bin/Debug/net10.0/Controller.dll" "$home/tty/ctl" &
pids+=($!)
if [ -z "${EVVITOR_CLOUD_URL:-}" ]; then
  setsid dotnet "$repo/stubs/Cloud/bin/Debug/net10.0/Cloud.dll" 8030 "$cloud_id" "$cloud_secret" &
  pids+=($!)
  until (exec 3<>/dev/tcp/127.0.0.1/8030) 2>/dev/null; do sleep 0.1; done
fi
sleep 1

echo "Agent service: settings in $MONO_REGISTRY_PATH, data in $home/data, log in $home/log; Ctrl+C stops it"
# The worker's own 'running at' line every 100 ms is left out of the console.
Logging__LogLevel__Evvitor=Warning setsid dotnet "$repo/007_EvvitorAgentService/bin/Debug/net10.0/Evvitor.Agent.Service.dll" &
pids+=($!)
wait "${pids[-1]}"

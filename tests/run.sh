#!/usr/bin/env bash
# Builds every part (dotnet build) and runs all test assemblies with xunit.runner.console under Mono and Xvfb.
# The registry and the event log go to a folder of this run's own, apart from the machine's. No shadow copies, so that
# Mono finds the native stand-ins (libuser32.so, libcomctl32.so) beside the test assemblies.
set -eu
cd "$(dirname "$0")/.."
dotnet build TorritixFeatureEnhancementPack.sln -nologo -v quiet
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
work=$(mktemp -d)
mkdir -p "$work/home" "$work/registry" "$work/eventlog"
export HOME="$work/home" MONO_REGISTRY_PATH="$work/registry" MONO_EVENTLOG_TYPE="local:$work/eventlog" MONO_IOMAP=all
xvfb-run -a mono "$runner" tests/*/bin/Debug/*.Tests.dll -parallel none -noshadow

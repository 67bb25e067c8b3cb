#!/bin/sh
# Starts the updater under Mono on the stand-in device of stubs/ (see README.md).
set -e
cd "$(dirname "$0")"
make -s -C stubs
exe=src/HammerHeadV3XCustomerFWU/bin/Debug/net48/HammerHeadV3XCustomerFWU.exe
[ -f "$exe" ] || dotnet build -v q src/HammerHeadV3XCustomerFWU
export FWU_DEVICE_STATE="${FWU_DEVICE_STATE:-$PWD/device.state}"
[ -f "$FWU_DEVICE_STATE" ] || cp stubs/device.sample "$FWU_DEVICE_STATE"
export MONO_IOMAP=all LD_LIBRARY_PATH="$PWD/stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" LD_PRELOAD="$PWD/stubs/bin/libkernel32.so"
exec mono "$exe" "$@"

/* Stand-in for ActionsSolutionCommandLib.dll: only delay, which sleeps. */
#include "device.h"

void delay(float ms) { dev_sleep_ms((int)ms); }

/*
 * Stand-in for Windows' powrprof.dll on this machine: GetPwrCapabilities, which MachineInfo calls
 * through P/Invoke to tell a laptop (lid and system batteries) from other devices. Built with gcc as
 * libpowrprof.so beside JallaTia.exe, where Mono looks for "powrprof.dll".
 * The struct mirrors MachineInfo's SYSTEM_POWER_CAPABILITIES as it is marshalled.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct {
    uint64_t Granularity;
    uint64_t Capacity;
} BATTERY_REPORTING_SCALE;

typedef struct {
    unsigned char PowerButtonPresent, SleepButtonPresent, LidPresent;
    unsigned char SystemS1, SystemS2, SystemS3, SystemS4, SystemS5;
    unsigned char HiberFilePresent, FullWake, VideoDimPresent, ApmPresent, UpsPresent;
    unsigned char ThermalControl, ProcessorThrottle, ProcessorMinThrottle, ProcessorMaxThrottle;
    unsigned char FastSystemS4, Hiberboot, WakeAlarmPresent, AoAc, DiskSpinDown;
    unsigned char HiberFileType, AoAcConnectivitySupported, spare3[6];
    unsigned char SystemBatteriesPresent, BatteriesAreShortTerm;
    BATTERY_REPORTING_SCALE BatteryScale[3];
    int AcOnLineWake, SoftLidWake, RtcWake, MinDeviceWakeState, DefaultLowLatencyWake;
} SYSTEM_POWER_CAPABILITIES;

/* True when some entry of /sys/class/power_supply has the given type, e.g. "Battery". */
static int power_supply_of_type(const char *wanted)
{
    DIR *dir = opendir("/sys/class/power_supply");
    struct dirent *entry;
    int found = 0;
    if (!dir)
        return 0;
    while (!found && (entry = readdir(dir)) != NULL) {
        char path[512], type[64] = "";
        FILE *file;
        if (entry->d_name[0] == '.')
            continue;
        snprintf(path, sizeof path, "/sys/class/power_supply/%s/type", entry->d_name);
        file = fopen(path, "r");
        if (!file)
            continue;
        if (fgets(type, sizeof type, file))
            found = strncmp(type, wanted, strlen(wanted)) == 0;
        fclose(file);
    }
    closedir(dir);
    return found;
}

/* True when the ACPI reports a lid button. */
static int lid_present(void)
{
    DIR *dir = opendir("/proc/acpi/button/lid");
    struct dirent *entry;
    int found = 0;
    if (!dir)
        return 0;
    while ((entry = readdir(dir)) != NULL)
        if (entry->d_name[0] != '.')
            found = 1;
    closedir(dir);
    return found;
}

unsigned char GetPwrCapabilities(SYSTEM_POWER_CAPABILITIES *capabilities)
{
    memset(capabilities, 0, sizeof *capabilities);
    capabilities->LidPresent = (unsigned char)lid_present();
    capabilities->SystemBatteriesPresent = (unsigned char)power_supply_of_type("Battery");
    capabilities->PowerButtonPresent = 1;
    return 1;
}

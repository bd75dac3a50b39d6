/* Stand-in for the Windows kernel32 calls of ZZZ.GUID.cs on Linux, with the layouts of 32-bit Windows. */
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/sysinfo.h>

static unsigned long long ns(clockid_t c) {
	struct timespec t;
	clock_gettime(c, &t);
	return t.tv_sec * 1000000000ull + t.tv_nsec;
}

void GetSystemTimeAsFileTime(unsigned long long *ft) {
	*ft = ns(CLOCK_REALTIME) / 100 + 116444736000000000ull;
}

unsigned GetTickCount(void) {
	return ns(CLOCK_BOOTTIME) / 1000000;
}

int QueryPerformanceCounter(unsigned long long *pc) {
	*pc = ns(CLOCK_MONOTONIC);
	return 1;
}

int GetComputerNameA(char *name, unsigned *size) {
	if (gethostname(name, *size) != 0)
		return 0;
	*size = strlen(name);
	return 1;
}

static unsigned dword(unsigned long long v) {
	return v > ~0u ? ~0u : v;
}

/* SYSTEM_INFO: dwPageSize at 4, dwNumberOfProcessors at 20. */
void GetSystemInfo(unsigned *si) {
	memset(si, 0, 36);
	si[1] = sysconf(_SC_PAGESIZE);
	si[5] = sysconf(_SC_NPROCESSORS_ONLN);
}

/* MEMORYSTATUS: dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys, then 4 more; capped at 4 GiB - 1 as on Windows. */
void GlobalMemoryStatus(unsigned *ms) {
	struct sysinfo s;
	memset(ms, 0, 32);
	ms[0] = 32;
	if (sysinfo(&s) == 0) {
		ms[2] = dword((unsigned long long)s.totalram * s.mem_unit);
		ms[3] = dword((unsigned long long)s.freeram * s.mem_unit);
	}
}

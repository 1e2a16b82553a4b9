/*
 * Stand-in for shell32.dll under Mono: ShellExecuteEx, which ShowFilePropertiesHelper calls to
 * open the shell's Properties dialog. There is no shell here, so it writes "<verb>: <file>" to
 * standard error and returns true when the file exists. Built into libshell32.so beside Mfr.exe.
 */
#include <stdio.h>
#include <unistd.h>

/* Laid out as ShowFilePropertiesHelper.SHELLEXECUTEINFO. */
typedef struct {
	int cbSize;
	unsigned int fMask;
	void *hwnd;
	const char *lpVerb;
	const char *lpFile;
	const char *lpParameters;
	const char *lpDirectory;
	int nShow;
	void *hInstApp;
	void *lpIDList;
	const char *lpClass;
	void *hkeyClass;
	unsigned int dwHotKey;
	void *hIcon;
	void *hProcess;
} SHELLEXECUTEINFO;

int ShellExecuteEx(SHELLEXECUTEINFO *info)
{
	fprintf(stderr, "%s: %s\n", info->lpVerb, info->lpFile);
	return info->lpFile != NULL && access(info->lpFile, F_OK) == 0;
}

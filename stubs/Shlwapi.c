/*
 * Stand-in for Shlwapi.dll under Mono: only PathMatchSpec, which the Adder calls for its masks.
 * Built into libShlwapi.so beside Mfr.exe, where Mono finds it for DllImport("Shlwapi.dll").
 */
#include <ctype.h>
#include <string.h>

/* Matches name against the pattern of length n: '*' any run, '?' one character, case ignored. */
static int match(const char *name, const char *pat, size_t n)
{
	if (n == 0)
		return *name == '\0';
	if (*pat == '*') {
		for (;; name++) {
			if (match(name, pat + 1, n - 1))
				return 1;
			if (*name == '\0')
				return 0;
		}
	}
	if (*name == '\0')
		return 0;
	if (*pat != '?' && tolower((unsigned char)*pat) != tolower((unsigned char)*name))
		return 0;
	return match(name + 1, pat + 1, n - 1);
}

/* True when file matches one of the ';'-separated patterns of spec. */
int PathMatchSpec(const char *file, const char *spec)
{
	for (;;) {
		size_t n = strcspn(spec, ";");
		if (match(file, spec, n))
			return 1;
		if (spec[n] == '\0')
			return 0;
		spec += n + 1;
	}
}

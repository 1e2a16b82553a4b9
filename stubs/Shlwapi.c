/*
 * Stand-in for Shlwapi.dll under Mono: only PathMatchSpecW, which the Adder calls for its masks.
 * Built into libShlwapi.so beside Mfr.exe, where Mono finds it for DllImport("Shlwapi.dll").
 * The strings come as UTF-16, as CharSet.Unicode passes them.
 */
#include <stddef.h>
#include <wctype.h>

typedef unsigned short wchar16;

/* Matches name against the pattern of length n: '*' any run, '?' one character, case ignored. */
static int match(const wchar16 *name, const wchar16 *pat, size_t n)
{
	if (n == 0)
		return *name == 0;
	if (*pat == '*') {
		for (;; name++) {
			if (match(name, pat + 1, n - 1))
				return 1;
			if (*name == 0)
				return 0;
		}
	}
	if (*name == 0)
		return 0;
	if (*pat != '?' && towlower(*pat) != towlower(*name))
		return 0;
	return match(name + 1, pat + 1, n - 1);
}

/* True when file matches one of the ';'-separated patterns of spec. */
int PathMatchSpecW(const wchar16 *file, const wchar16 *spec)
{
	for (;;) {
		size_t n = 0;
		while (spec[n] != 0 && spec[n] != ';')
			n++;
		if (match(file, spec, n))
			return 1;
		if (spec[n] == 0)
			return 0;
		spec += n + 1;
	}
}

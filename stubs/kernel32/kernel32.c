/*
 * Stand-in for Windows' kernel32.dll, which this machine does not have. It holds the three
 * functions that taltaTro.Hurricane's Kernel32 class declares, working for IniFile and
 * PathHelper: profile strings in an INI file, and short paths. The test project builds it with
 * gcc, and taltaTro.Hurricane.dll.config maps kernel32.dll to it under Mono.
 */
#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

/* Where a key stands in the INI text, as offsets; -1 where it was not found. */
struct entry
{
    long section_end;
    long key_start;
    long key_end;
    const char *value;
    size_t value_length;
};

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start)) (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1])) (*end)--;
}

/* Compares a name, white space around it left out, without regard to case. */
static int is_name(const char *start, const char *end, const char *name)
{
    trim(&start, &end);
    return (size_t)(end - start) == strlen(name) && strncasecmp(start, name, end - start) == 0;
}

/* Reads the whole file; an empty text where there is no file. */
static char *read_all(const char *path)
{
    FILE *file = fopen(path, "rb");
    long length = 0;
    char *text;

    if (file)
    {
        fseek(file, 0, SEEK_END);
        length = ftell(file);
        fseek(file, 0, SEEK_SET);
    }
    text = malloc(length + 1);
    length = file ? (long)fread(text, 1, length, file) : 0;
    text[length] = '\0';
    if (file) fclose(file);
    return text;
}

static void find(const char *text, const char *section, const char *key, struct entry *found)
{
    const char *line = text, *end, *start, *close, *equals, *value_end;
    int in_section = 0;

    found->section_end = found->key_start = -1;
    while (*line)
    {
        end = line + strcspn(line, "\n");
        start = line + strspn(line, " \t");
        if (*start == '[' && (close = memchr(start, ']', end - start)))
            in_section = is_name(start + 1, close, section);
        else if (in_section && found->key_start < 0 && (equals = memchr(line, '=', end - line)) &&
                 is_name(line, equals, key))
        {
            found->value = equals + 1;
            value_end = end;
            trim(&found->value, &value_end);
            found->value_length = value_end - found->value;
            found->key_start = line - text;
            found->key_end = (end > line && end[-1] == '\r' ? end - 1 : end) - text;
        }
        line = *end ? end + 1 : end;
        if (in_section) found->section_end = line - text;
    }
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *returned, unsigned int size, const char *path)
{
    char *text = read_all(path);
    struct entry found;
    const char *value = def ? def : "";
    size_t length;

    find(text, section, key, &found);
    if (found.key_start >= 0) value = found.value;
    length = found.key_start >= 0 ? found.value_length : strlen(value);
    if (size == 0) length = 0;
    else if (length > size - 1) length = size - 1;
    memcpy(returned, value, length);
    if (size > 0) returned[length] = '\0';
    free(text);
    return (unsigned int)length;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_all(path);
    long length = (long)strlen(text);
    struct entry found;
    FILE *file;

    find(text, section, key, &found);
    file = fopen(path, "wb");
    if (!file)
    {
        free(text);
        return 0;
    }
    if (found.key_start >= 0)
        fprintf(file, "%.*s%s=%s%s", (int)found.key_start, text, key, value, text + found.key_end);
    else if (found.section_end >= 0)
        fprintf(file, "%.*s%s%s=%s\n%s", (int)found.section_end, text,
                found.section_end > 0 && text[found.section_end - 1] != '\n' ? "\n" : "",
                key, value, text + found.section_end);
    else
        fprintf(file, "%s%s[%s]\n%s=%s\n", text, length > 0 && text[length - 1] != '\n' ? "\n" : "",
                section, key, value);
    fclose(file);
    free(text);
    return 1;
}

/* This file system has no 8.3 names: an existing path is its own short path. */
unsigned int GetShortPathName(const char *long_path, char *short_path, unsigned int size)
{
    size_t length = strlen(long_path);

    if (access(long_path, F_OK) != 0)
    {
        errno = ENOENT;
        return 0;
    }
    if (length >= size) return (unsigned int)(length + 1);
    memcpy(short_path, long_path, length + 1);
    return (unsigned int)length;
}

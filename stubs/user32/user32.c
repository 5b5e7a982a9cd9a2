/* Stand-in for Windows' input API (user32.dll), which can't be had here: SendInput prints each
 * key event instead of sending it, and MapVirtualKey knows the main keyboard block of the US
 * layout. Mono loads it as libuser32.so for DllImport("user32.dll"). */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define INPUT_KEYBOARD 1
#define KEYEVENTF_KEYUP 2
#define ERROR_INVALID_PARAMETER 87

typedef struct
{
    int32_t x;
    int32_t y;
    uint32_t data;
    uint32_t flags;
    uint32_t time;
    uintptr_t extra_info;
} MOUSEINPUT;

typedef struct
{
    uint16_t virtual_code;
    uint16_t scan_code;
    uint32_t flags;
    uint32_t time;
    uintptr_t extra_info;
} KEYBDINPUT;

typedef struct
{
    uint32_t type;
    union
    {
        MOUSEINPUT mouse;
        KEYBDINPUT keyboard;
    } input;
} INPUT;

unsigned int SendInput(unsigned int count, const INPUT *inputs, int size)
{
    if (size != (int)sizeof(INPUT))
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }

    for (unsigned int i = 0; i < count; i++)
    {
        if (inputs[i].type != INPUT_KEYBOARD)
        {
            errno = ERROR_INVALID_PARAMETER;
            return 0;
        }
    }

    for (unsigned int i = 0; i < count; i++)
    {
        const KEYBDINPUT *key = &inputs[i].input.keyboard;
        printf("user32: key 0x%02x scan 0x%02x %s\n", key->virtual_code, key->scan_code,
               (key->flags & KEYEVENTF_KEYUP) ? "up" : "down");
    }

    fflush(stdout);
    return count;
}

/* Set-1 scan codes of one row of keys, in the order they stand on the row. */
static unsigned int scan_code_in_row(unsigned int code, const char *row, unsigned int first_scan_code)
{
    const char *found = code ? strchr(row, (int)code) : NULL;
    return found ? first_scan_code + (unsigned int)(found - row) : 0;
}

unsigned int MapVirtualKey(unsigned int code, unsigned int map_type)
{
    if (map_type != 0)
    {
        return 0;
    }

    if (code >= '1' && code <= '9')
    {
        return 0x02 + code - '1';
    }

    if (code >= 0x70 && code <= 0x79) /* F1 to F10 */
    {
        return 0x3B + code - 0x70;
    }

    unsigned int scan_code = scan_code_in_row(code, "QWERTYUIOP", 0x10);
    scan_code = scan_code ? scan_code : scan_code_in_row(code, "ASDFGHJKL", 0x1E);
    scan_code = scan_code ? scan_code : scan_code_in_row(code, "ZXCVBNM", 0x2C);
    if (scan_code)
    {
        return scan_code;
    }

    switch (code)
    {
        case '0': return 0x0B;
        case 0xBD: return 0x0C; /* - */
        case 0xBB: return 0x0D; /* + */
        case 0x09: return 0x0F; /* Tab */
        case 0xDB: return 0x1A; /* [ */
        case 0xDD: return 0x1B; /* ] */
        case 0x0D: return 0x1C; /* Enter */
        case 0x11: case 0xA2: case 0xA3: return 0x1D; /* Control */
        case 0xBA: return 0x27; /* ; */
        case 0xDE: return 0x28; /* ' */
        case 0xC0: return 0x29; /* ~ */
        case 0x10: case 0xA0: return 0x2A; /* Shift, left Shift */
        case 0xDC: return 0x2B; /* \ */
        case 0xBC: return 0x33; /* , */
        case 0xBE: return 0x34; /* . */
        case 0xBF: return 0x35; /* ? */
        case 0xA1: return 0x36; /* right Shift */
        case 0x12: case 0xA4: case 0xA5: return 0x38; /* Alt */
        case 0x20: return 0x39; /* Space */
        case 0x1B: return 0x01; /* Escape */
        case 0x7A: return 0x57; /* F11 */
        case 0x7B: return 0x58; /* F12 */
        case 0x5B: return 0x5B; /* left Windows */
        case 0x5C: return 0x5C; /* right Windows */
        default: return 0;
    }
}

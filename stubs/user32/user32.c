/* Stand-in for user32's keyboard state (GetAsyncKeyState) on machines without Windows, for Capture2.
 * The key state is the X server's, read with XQueryKeymap from the display named in DISPLAY.
 * vKey 17 is either Control key and 'A'..'Z' the letter keys; any other key reads as up. */
#include <X11/Xlib.h>
#include <X11/keysym.h>

static Display *display;
static unsigned char wasDown[256], pressed[256];

static int keyDown(const char keys[32], KeySym sym)
{
    KeyCode code = XKeysymToKeycode(display, sym);
    return code != 0 && (keys[code / 8] & (1 << (code % 8))) != 0;
}

static int isDown(const char keys[32], int vKey)
{
    if (vKey == 17)
        return keyDown(keys, XK_Control_L) || keyDown(keys, XK_Control_R);
    return keyDown(keys, XK_a + (vKey - 'A'));
}

short GetAsyncKeyState(int vKey)
{
    char keys[32];
    int v;
    short state;
    if (vKey != 17 && (vKey < 'A' || vKey > 'Z'))
        return 0;
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    XQueryKeymap(display, keys);
    /* every call looks at every key, so a key that went down since the last call for it is seen
     * even when it is up again by then */
    for (v = 17; v <= 'Z'; v = v == 17 ? 'A' : v + 1) {
        int down = isDown(keys, v);
        if (down && !wasDown[v])
            pressed[v] = 1;
        wasDown[v] = (unsigned char)down;
    }
    /* high bit while the key is down, low bit when it went down since the previous call for it */
    state = (short)((wasDown[vKey] ? 0x8000 : 0) | pressed[vKey]);
    pressed[vKey] = 0;
    return state;
}

/* Stand-in for user32's keyboard state (GetAsyncKeyState) on machines without Windows, for Capture2.
 * The key state is the X server's, read with XQueryKeymap from the display named in DISPLAY.
 * vKey 17 is either Control key and 'A'..'Z' the letter keys; any other key reads as up. */
#include <X11/Xlib.h>
#include <X11/keysym.h>

static Display *display;
static unsigned char wasDown[256];

static int keyDown(const char keys[32], KeySym sym)
{
    KeyCode code = XKeysymToKeycode(display, sym);
    return code != 0 && (keys[code / 8] & (1 << (code % 8))) != 0;
}

short GetAsyncKeyState(int vKey)
{
    char keys[32];
    int down;
    short state;
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    XQueryKeymap(display, keys);
    if (vKey == 17)
        down = keyDown(keys, XK_Control_L) || keyDown(keys, XK_Control_R);
    else if (vKey >= 'A' && vKey <= 'Z')
        down = keyDown(keys, XK_a + (vKey - 'A'));
    else
        return 0;
    /* high bit while the key is down, low bit when it went down since the previous call */
    state = down ? (short)0x8000 : 0;
    if (down && !wasDown[vKey])
        state |= 1;
    wasDown[vKey] = (unsigned char)down;
    return state;
}

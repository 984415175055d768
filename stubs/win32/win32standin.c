/*
 * Stand-in for Windows' user32, gdi32, opengl32, winmm and kernel32 on X11.
 * It holds exactly the Win32 functions that GLSharp and GLSharptemplate import, done on X11/GLX
 * through Mesa, so that the Windows code runs unchanged under Mono; Mono routes the DLL names here
 * with the dllmap entries (os="!windows") in GLSharp.dll.config and GLSharptemplate.exe.config.
 *
 * An HDC is the X window itself, pixel format n is the n-th visual of the screen (1-based), and
 * an HGLRC points to a GLX context with the FBConfig of its window's visual.  The joystick
 * device reads its state from the text file named by WIN32_STANDIN_JOYSTICKS: one line per
 * joystick, "x y z buttons"; without the file or the line the joystick is unplugged.
 */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <GL/glx.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t UINT;

typedef struct {
	uint16_t nSize, nVersion;
	uint32_t dwFlags;
	uint8_t iPixelType, cColorBits, cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits,
		cBlueShift, cAlphaBits, cAlphaShift, cAccumBits, cAccumRedBits, cAccumGreenBits,
		cAccumBlueBits, cAccumAlphaBits, cDepthBits, cStencilBits, cAuxBuffers, iLayerType,
		bReserved;
	uint32_t dwLayerMask, dwVisibleMask, dwDamageMask;
} PIXELFORMATDESCRIPTOR;

typedef struct { int32_t left, top, right, bottom; } RECT;

typedef struct {
	uint32_t dwSize, dwFlags, dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos, dwButtons,
		dwButtonNumber, dwPOV, dwReserved1, dwReserved2;
} JOYINFOEX;

typedef struct {
	GLXContext ctx;
	GLXFBConfig fbc;
	int attribs[16];
} RC;

static Display *dpy;
static __thread RC *current;
static int x_error;

static Display *display(void)
{
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	return dpy;
}

static int catch_error(Display *d, XErrorEvent *e)
{
	(void)d; (void)e;
	x_error = 1;
	return 0;
}

/* ---- pixel formats: the screen's visuals ---- */

static XVisualInfo *visuals(int *n)
{
	XVisualInfo tmpl;
	tmpl.screen = DefaultScreen(display());
	return XGetVisualInfo(display(), VisualScreenMask, &tmpl, n);
}

static int window_format(uintptr_t hdc)
{
	XWindowAttributes wa;
	int n, i, found = 0;
	XVisualInfo *vi;
	if (!XGetWindowAttributes(display(), (Window)hdc, &wa))
		return 0;
	vi = visuals(&n);
	for (i = 0; i < n && !found; i++)
		if (vi[i].visualid == XVisualIDFromVisual(wa.visual))
			found = i + 1;
	XFree(vi);
	return found;
}

static int config(XVisualInfo *vi, int attr)
{
	int v = 0;
	glXGetConfig(display(), vi, attr, &v);
	return v;
}

static int shift(unsigned long mask)
{
	return mask ? __builtin_ctzl(mask) : 0;
}

/* One WGL_ARB_pixel_format attribute of format n (1-based). */
static int format_attrib(int n, int attr, int *value)
{
	int count, ok = 1;
	XVisualInfo *all = visuals(&count), *vi;
	if (attr == 0x2000) { /* WGL_NUMBER_PIXEL_FORMATS_ARB */
		*value = count;
		XFree(all);
		return 1;
	}
	if (n < 1 || n > count) {
		XFree(all);
		return 0;
	}
	vi = &all[n - 1];
	switch (attr) {
	case 0x2001: *value = config(vi, GLX_USE_GL); break;             /* DRAW_TO_WINDOW */
	case 0x2002: case 0x2005: *value = 0; break;                     /* BITMAP, SYSTEM_PALETTE */
	case 0x2003: *value = config(vi, GLX_CONFIG_CAVEAT) == GLX_SLOW_CONFIG ? 0x2025 : 0x2027; break;
	case 0x2004: *value = !config(vi, GLX_RGBA); break;              /* NEED_PALETTE */
	case 0x2010: *value = config(vi, GLX_USE_GL); break;             /* SUPPORT_OPENGL */
	case 0x2011: *value = config(vi, GLX_DOUBLEBUFFER); break;
	case 0x2012: *value = config(vi, GLX_STEREO); break;
	case 0x2013: *value = config(vi, GLX_RGBA) ? 0x202B : 0x202C; break;
	case 0x2014: *value = config(vi, GLX_RGBA)
		? config(vi, GLX_RED_SIZE) + config(vi, GLX_GREEN_SIZE) + config(vi, GLX_BLUE_SIZE)
		: config(vi, GLX_BUFFER_SIZE); break;
	case 0x2015: *value = config(vi, GLX_RED_SIZE); break;
	case 0x2016: *value = shift(vi->red_mask); break;
	case 0x2017: *value = config(vi, GLX_GREEN_SIZE); break;
	case 0x2018: *value = shift(vi->green_mask); break;
	case 0x2019: *value = config(vi, GLX_BLUE_SIZE); break;
	case 0x201A: *value = shift(vi->blue_mask); break;
	case 0x201B: *value = config(vi, GLX_ALPHA_SIZE); break;
	case 0x201C: *value = config(vi, GLX_ALPHA_SIZE) ? config(vi, GLX_RED_SIZE)
		+ config(vi, GLX_GREEN_SIZE) + config(vi, GLX_BLUE_SIZE) : 0; break;
	case 0x201D: *value = config(vi, GLX_ACCUM_RED_SIZE) + config(vi, GLX_ACCUM_GREEN_SIZE)
		+ config(vi, GLX_ACCUM_BLUE_SIZE) + config(vi, GLX_ACCUM_ALPHA_SIZE); break;
	case 0x201E: *value = config(vi, GLX_ACCUM_RED_SIZE); break;
	case 0x201F: *value = config(vi, GLX_ACCUM_GREEN_SIZE); break;
	case 0x2020: *value = config(vi, GLX_ACCUM_BLUE_SIZE); break;
	case 0x2021: *value = config(vi, GLX_ACCUM_ALPHA_SIZE); break;
	case 0x2022: *value = config(vi, GLX_DEPTH_SIZE); break;
	case 0x2023: *value = config(vi, GLX_STENCIL_SIZE); break;
	case 0x2024: *value = config(vi, GLX_AUX_BUFFERS); break;
	case 0x2041: *value = config(vi, GLX_SAMPLE_BUFFERS); break;
	case 0x2042: *value = config(vi, GLX_SAMPLES); break;
	default: ok = 0;
	}
	XFree(all);
	return ok;
}

int DescribePixelFormat(uintptr_t hdc, int n, UINT bytes, PIXELFORMATDESCRIPTOR *pfd)
{
	int count, v[23], i;
	static const int attrs[] = { 0x2011, 0x2012, 0x2010, 0x2003, 0x2013, 0x2015, 0x2016, 0x2017,
		0x2018, 0x2019, 0x201A, 0x201B, 0x201C, 0x201D, 0x201E, 0x201F, 0x2020, 0x2021, 0x2022,
		0x2023, 0x2024, 0x2014 };
	(void)hdc;
	format_attrib(0, 0x2000, &count);
	if (!pfd || bytes < sizeof *pfd)
		return count;
	for (i = 0; i < 22; i++)
		if (!format_attrib(n, attrs[i], &v[i]))
			return 0;
	memset(pfd, 0, sizeof *pfd);
	pfd->nSize = sizeof *pfd;
	pfd->nVersion = 1;
	pfd->dwFlags = 0x4 | (v[0] ? 0x1 : 0) | (v[1] ? 0x2 : 0) | (v[2] ? 0x20 : 0)
		| (v[3] == 0x2025 ? 0x40 : 0) | (v[4] == 0x202C ? 0x80 : 0);
	pfd->iPixelType = v[4] == 0x202C;
	pfd->cColorBits = v[21] + v[11];
	pfd->cRedBits = v[5]; pfd->cRedShift = v[6];
	pfd->cGreenBits = v[7]; pfd->cGreenShift = v[8];
	pfd->cBlueBits = v[9]; pfd->cBlueShift = v[10];
	pfd->cAlphaBits = v[11]; pfd->cAlphaShift = v[12];
	pfd->cAccumBits = v[13]; pfd->cAccumRedBits = v[14]; pfd->cAccumGreenBits = v[15];
	pfd->cAccumBlueBits = v[16]; pfd->cAccumAlphaBits = v[17];
	pfd->cDepthBits = v[18]; pfd->cStencilBits = v[19]; pfd->cAuxBuffers = v[20];
	return count;
}

/* X fixes a window's visual when the window is made, so that is the format to choose. */
int ChoosePixelFormat(uintptr_t hdc, const PIXELFORMATDESCRIPTOR *pfd)
{
	(void)pfd;
	return window_format(hdc);
}

BOOL SetPixelFormat(uintptr_t hdc, int format, const PIXELFORMATDESCRIPTOR *pfd)
{
	(void)pfd;
	return format != 0 && format == window_format(hdc);
}

BOOL SwapBuffers(uintptr_t hdc)
{
	glXSwapBuffers(display(), (Window)hdc);
	return 1;
}

static BOOL wglGetPixelFormatAttribivARB(uintptr_t hdc, int n, int layer, UINT count,
	const int *attrs, int *values)
{
	UINT i;
	(void)hdc; (void)layer;
	for (i = 0; i < count; i++)
		if (!format_attrib(n, attrs[i], &values[i]))
			return 0;
	return 1;
}

/* The window's own format when it meets every attribute, else none. */
static BOOL wglChoosePixelFormatARB(uintptr_t hdc, const int *iattrs, const float *fattrs,
	UINT max, int *formats, UINT *found)
{
	int n = window_format(hdc), v, ok = n != 0;
	(void)fattrs;
	for (; ok && iattrs && iattrs[0]; iattrs += 2) {
		if (!format_attrib(n, iattrs[0], &v))
			ok = 0;
		else if ((iattrs[0] >= 0x2014 && iattrs[0] <= 0x2024) || iattrs[0] >= 0x2041)
			ok = v >= iattrs[1];
		else
			ok = v == iattrs[1];
	}
	*found = ok && max > 0;
	if (*found)
		formats[0] = n;
	return 1;
}

/* ---- rendering contexts ---- */

static GLXFBConfig window_config(uintptr_t hdc)
{
	XWindowAttributes wa;
	GLXFBConfig *all, fbc = NULL;
	int n, i, id;
	if (!XGetWindowAttributes(display(), (Window)hdc, &wa))
		return NULL;
	all = glXGetFBConfigs(display(), DefaultScreen(display()), &n);
	for (i = 0; i < n && !fbc; i++)
		if (!glXGetFBConfigAttrib(display(), all[i], GLX_VISUAL_ID, &id)
			&& (VisualID)id == XVisualIDFromVisual(wa.visual))
			fbc = all[i];
	XFree(all);
	return fbc;
}

static GLXContext create_context(GLXFBConfig fbc, GLXContext share, const int *attribs)
{
	typedef GLXContext (*create_t)(Display *, GLXFBConfig, GLXContext, Bool, const int *);
	create_t create = (create_t)glXGetProcAddressARB((const GLubyte *)"glXCreateContextAttribsARB");
	int (*old)(Display *, XErrorEvent *);
	GLXContext ctx;
	XSync(display(), False);
	x_error = 0;
	old = XSetErrorHandler(catch_error);
	ctx = attribs[0] && create ? create(display(), fbc, share, True, attribs)
		: glXCreateNewContext(display(), fbc, GLX_RGBA_TYPE, share, True);
	XSync(display(), False);
	XSetErrorHandler(old);
	return x_error ? NULL : ctx;
}

static RC *new_context(uintptr_t hdc, RC *share, const int *attribs)
{
	RC *rc = calloc(1, sizeof *rc);
	int i;
	rc->fbc = window_config(hdc);
	for (i = 0; attribs && attribs[i] && i < 14; i += 2) {
		if (attribs[i] == 0x2093) /* WGL_CONTEXT_LAYER_PLANE_ARB has no GLX twin */
			continue;
		rc->attribs[i] = attribs[i];
		rc->attribs[i + 1] = attribs[i + 1];
	}
	rc->ctx = rc->fbc ? create_context(rc->fbc, share ? share->ctx : NULL, rc->attribs) : NULL;
	if (!rc->ctx) {
		free(rc);
		return NULL;
	}
	return rc;
}

RC *wglCreateContext(uintptr_t hdc)
{
	return new_context(hdc, NULL, NULL);
}

static RC *wglCreateContextAttribsARB(uintptr_t hdc, RC *share, const int *attribs)
{
	return new_context(hdc, share, attribs);
}

BOOL wglDeleteContext(RC *rc)
{
	if (!rc)
		return 0;
	if (current == rc)
		glXMakeCurrent(display(), None, NULL);
	glXDestroyContext(display(), rc->ctx);
	free(rc);
	return 1;
}

BOOL wglMakeCurrent(uintptr_t hdc, RC *rc)
{
	if (!glXMakeCurrent(display(), rc ? (Window)hdc : None, rc ? rc->ctx : NULL))
		return 0;
	current = rc;
	return 1;
}

RC *wglGetCurrentContext(void)
{
	return current;
}

/* GLX shares objects only when a context is made, so the second context is made again. */
BOOL wglShareLists(RC *first, RC *second)
{
	GLXContext ctx;
	if (!first || !second)
		return 0;
	ctx = create_context(second->fbc, first->ctx, second->attribs);
	if (!ctx)
		return 0;
	glXDestroyContext(display(), second->ctx);
	second->ctx = ctx;
	return 1;
}

static BOOL wglSwapIntervalEXT(int interval)
{
	void (*ext)(Display *, GLXDrawable, int) =
		(void (*)(Display *, GLXDrawable, int))glXGetProcAddressARB((const GLubyte *)"glXSwapIntervalEXT");
	int (*mesa)(unsigned) =
		(int (*)(unsigned))glXGetProcAddressARB((const GLubyte *)"glXSwapIntervalMESA");
	if (interval < 0)
		return 0;
	if (ext)
		ext(display(), glXGetCurrentDrawable(), interval);
	else if (mesa)
		return mesa((unsigned)interval) == 0;
	return 1;
}

static int wglGetSwapIntervalEXT(void)
{
	unsigned v = 0;
	int (*mesa)(void) = (int (*)(void))glXGetProcAddressARB((const GLubyte *)"glXGetSwapIntervalMESA");
	if (strstr(glXQueryExtensionsString(display(), DefaultScreen(display())), "GLX_EXT_swap_control"))
		glXQueryDrawable(display(), glXGetCurrentDrawable(), 0x20F1 /* GLX_SWAP_INTERVAL_EXT */, &v);
	else if (mesa)
		v = (unsigned)mesa();
	return (int)v;
}

static int has_glx_extension(const char *name)
{
	const char *all = glXQueryExtensionsString(display(), DefaultScreen(display()));
	return all && strstr(all, name) != NULL;
}

void *wglGetProcAddress(const char *name)
{
	int swap = has_glx_extension("GLX_EXT_swap_control") || has_glx_extension("GLX_MESA_swap_control");
	/* As on Windows, the WGL extensions are given only while a context is current. */
	if (!strncmp(name, "wgl", 3) && !current)
		return NULL;
	if (!strcmp(name, "wglCreateContextAttribsARB"))
		return has_glx_extension("GLX_ARB_create_context") ? (void *)wglCreateContextAttribsARB : NULL;
	if (!strcmp(name, "wglGetPixelFormatAttribivARB"))
		return (void *)wglGetPixelFormatAttribivARB;
	if (!strcmp(name, "wglChoosePixelFormatARB"))
		return (void *)wglChoosePixelFormatARB;
	if (!strcmp(name, "wglSwapIntervalEXT"))
		return swap ? (void *)wglSwapIntervalEXT : NULL;
	if (!strcmp(name, "wglGetSwapIntervalEXT"))
		return swap ? (void *)wglGetSwapIntervalEXT : NULL;
	if (!strncmp(name, "wgl", 3))
		return NULL;
	return (void *)glXGetProcAddressARB((const GLubyte *)name);
}

/* ---- kernel32: the exports of a loaded library ---- */

void *GetModuleHandleA(const char *name)
{
	Dl_info info;
	(void)name;
	return dladdr((void *)GetModuleHandleA, &info) ? dlopen(info.dli_fname, RTLD_LAZY | RTLD_NOLOAD) : NULL;
}

void *GetProcAddress(void *module, const char *name)
{
	return module ? dlsym(module, name) : NULL;
}

/* ---- user32 ---- */

uintptr_t GetDC(uintptr_t hwnd)
{
	return hwnd;
}

int ReleaseDC(uintptr_t hwnd, uintptr_t hdc)
{
	(void)hwnd; (void)hdc;
	return 1;
}

static struct { uintptr_t hwnd; long value; } longs[64];

int GetWindowLong(uintptr_t hwnd, int index)
{
	int i;
	for (i = 0; i < 64; i++)
		if (longs[i].hwnd == hwnd && index == -16)
			return (int)longs[i].value;
	return 0;
}

int SetWindowLong(uintptr_t hwnd, int index, intptr_t value)
{
	int i, old = GetWindowLong(hwnd, index);
	if (index != -16)
		return 0;
	for (i = 0; i < 64 && longs[i].hwnd && longs[i].hwnd != hwnd; i++)
		;
	if (i == 64)
		return 0;
	longs[i].hwnd = hwnd;
	longs[i].value = (long)value;
	return old;
}

/* Mono gives a form's client window; its top-level frame is what moves into the new parent. */
uintptr_t SetParent(uintptr_t child, uintptr_t parent)
{
	Window root, up, *kids, w = (Window)child, top = w;
	unsigned n;
	while (XQueryTree(display(), w, &root, &up, &kids, &n)) {
		if (kids)
			XFree(kids);
		if (up == root)
			break;
		top = w = up;
	}
	XReparentWindow(display(), top, (Window)parent, 0, 0);
	XSync(display(), False);
	return root;
}

BOOL GetClientRect(uintptr_t hwnd, RECT *rect)
{
	Window root;
	int x, y;
	unsigned w, h, border, depth;
	if (!XGetGeometry(display(), (Window)hwnd, &root, &x, &y, &w, &h, &border, &depth))
		return 0;
	rect->left = rect->top = 0;
	rect->right = (int32_t)w;
	rect->bottom = (int32_t)h;
	return 1;
}

/* ---- winmm: the joystick device ---- */

#define JOYERR_PARMS 165
#define JOYERR_NOCANDO 166
#define JOYERR_UNPLUGGED 167

UINT joyGetNumDevs(void)
{
	return 16;
}

UINT joyGetPosEx(UINT id, JOYINFOEX *info)
{
	const char *path = getenv("WIN32_STANDIN_JOYSTICKS");
	char line[256];
	unsigned x, y, z, buttons;
	UINT i, result = JOYERR_UNPLUGGED;
	FILE *f;
	if (id >= 16 || !info)
		return JOYERR_PARMS;
	if (!path || !(f = fopen(path, "r")))
		return JOYERR_UNPLUGGED;
	for (i = 0; fgets(line, sizeof line, f); i++)
		if (i == id) {
			if (sscanf(line, "%u %u %u %u", &x, &y, &z, &buttons) == 4) {
				info->dwXpos = x; info->dwYpos = y; info->dwZpos = z;
				info->dwRpos = info->dwUpos = info->dwVpos = 0;
				info->dwButtons = buttons;
				info->dwButtonNumber = (uint32_t)__builtin_popcount(buttons);
				info->dwPOV = 0xFFFF; /* JOY_POVCENTERED */
				result = 0;
			}
			break;
		}
	fclose(f);
	return result;
}

typedef struct {
	pthread_t thread;
	uintptr_t hwnd;
	UINT id, period;
	BOOL changed;
	volatile int running;
} Capture;

static Capture captures[16];

static void post(Display *d, uintptr_t hwnd, long msg, long wparam, long lparam)
{
	XEvent e;
	memset(&e, 0, sizeof e);
	e.xclient.type = ClientMessage;
	e.xclient.window = (Window)hwnd;
	e.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
	e.xclient.format = 32;
	e.xclient.data.l[0] = (long)hwnd;
	e.xclient.data.l[1] = msg;
	e.xclient.data.l[2] = wparam;
	e.xclient.data.l[3] = lparam;
	XSendEvent(d, (Window)hwnd, False, NoEventMask, &e);
	XFlush(d);
}

/* Polls the device and posts MM_JOYxMOVE, MM_JOYxZMOVE, MM_JOYxBUTTONDOWN/UP as winmm does. */
static void *poll_joystick(void *arg)
{
	Capture *c = arg;
	Display *d = XOpenDisplay(NULL);
	JOYINFOEX old, now;
	uint32_t changed;
	joyGetPosEx(c->id, &old);
	while (c->running && d) {
		usleep(c->period * 1000);
		if (joyGetPosEx(c->id, &now) != 0)
			continue;
		if (!c->changed || now.dwXpos != old.dwXpos || now.dwYpos != old.dwYpos)
			post(d, c->hwnd, 0x3A0 + c->id, now.dwButtons,
				(long)((now.dwXpos & 0xFFFF) | (now.dwYpos & 0xFFFF) << 16));
		if (now.dwZpos != old.dwZpos)
			post(d, c->hwnd, 0x3A2 + c->id, now.dwButtons, now.dwZpos & 0xFFFF);
		changed = (now.dwButtons ^ old.dwButtons) & 0xF;
		if (changed & now.dwButtons)
			post(d, c->hwnd, 0x3B5 + c->id, (changed & now.dwButtons) << 8 | now.dwButtons,
				(long)((now.dwXpos & 0xFFFF) | (now.dwYpos & 0xFFFF) << 16));
		if (changed & ~now.dwButtons)
			post(d, c->hwnd, 0x3B7 + c->id, (changed & ~now.dwButtons) << 8 | now.dwButtons,
				(long)((now.dwXpos & 0xFFFF) | (now.dwYpos & 0xFFFF) << 16));
		old = now;
	}
	if (d)
		XCloseDisplay(d);
	return NULL;
}

UINT joySetCapture(uintptr_t hwnd, UINT id, UINT period, BOOL changed)
{
	JOYINFOEX info;
	UINT result;
	if (id >= 16 || !hwnd)
		return JOYERR_PARMS;
	if (captures[id].running)
		return JOYERR_NOCANDO;
	if ((result = joyGetPosEx(id, &info)) != 0)
		return result;
	captures[id].hwnd = hwnd;
	captures[id].id = id;
	captures[id].period = period < 10 ? 10 : period;
	captures[id].changed = changed;
	captures[id].running = 1;
	if (pthread_create(&captures[id].thread, NULL, poll_joystick, &captures[id])) {
		captures[id].running = 0;
		return JOYERR_NOCANDO;
	}
	return 0;
}

UINT joyReleaseCapture(UINT id)
{
	if (id >= 16)
		return JOYERR_PARMS;
	if (captures[id].running) {
		captures[id].running = 0;
		pthread_join(captures[id].thread, NULL);
	}
	return 0;
}

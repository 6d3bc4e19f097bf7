/* Stand-in for COM, DirectShow and the camera on machines without Windows, for Capture2.
 * Mono creates a [ComImport] class by calling CoCreateInstance from ole32.dll; this library answers
 * for the three classes of stubs/DirectShowLib with real COM objects whose vtables follow the order
 * of the methods declared there. The filter graph keeps what it is told but renders nothing, and the
 * device enumerator finds no camera. Each call prints one line to standard error. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK 0
#define S_FALSE 1
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_ABORT ((HRESULT)0x80004004)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define E_UNEXPECTED ((HRESULT)0x8000FFFF)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define VFW_E_NOT_IN_GRAPH ((HRESULT)0x8004025F)
#define MAX_FILTERS 16

static const GUID IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID CLSID_FilterGraph = {0xe436ebb3, 0x524f, 0x11ce, {0x9f, 0x53, 0x00, 0x20, 0xaf, 0x0b, 0xa7, 0x70}};
static const GUID CLSID_CaptureGraphBuilder2 = {0xBF87B6E1, 0x8C27, 0x11d0, {0xB3, 0xF0, 0x00, 0xAA, 0x00, 0x37, 0x61, 0xC5}};
static const GUID CLSID_SystemDeviceEnum = {0x62BE5D10, 0x60EB, 0x11d0, {0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86}};
static const GUID IID_IGraphBuilder = {0x56a868a9, 0x0ad4, 0x11ce, {0xb0, 0x3a, 0x00, 0x20, 0xaf, 0x0b, 0xa7, 0x70}};
static const GUID IID_IMediaControl = {0x56a868b1, 0x0ad4, 0x11ce, {0xb0, 0x3a, 0x00, 0x20, 0xaf, 0x0b, 0xa7, 0x70}};
static const GUID IID_IVideoWindow = {0x56a868b4, 0x0ad4, 0x11ce, {0xb0, 0x3a, 0x00, 0x20, 0xaf, 0x0b, 0xa7, 0x70}};
static const GUID IID_IMediaEventEx = {0x56a868c0, 0x0ad4, 0x11ce, {0xb0, 0x3a, 0x00, 0x20, 0xaf, 0x0b, 0xa7, 0x70}};
static const GUID IID_ICaptureGraphBuilder2 = {0x93E5A4E0, 0x2D50, 0x11d2, {0xAB, 0xFA, 0x00, 0xA0, 0xC9, 0xC6, 0xE3, 0x8D}};
static const GUID IID_ICreateDevEnum = {0x29840822, 0x5B84, 0x11D0, {0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86}};

/* A COM object: one face (vtable pointer) for each interface it answers to, the first one is IUnknown too. */
typedef struct Object Object;
typedef struct Face { void *const *vtbl; Object *object; } Face;
struct Object {
    const char *name;
    long refs;
    int faceCount;
    const GUID *iids[4];
    Face faces[4];
    void (*destroy)(Object *);
};

typedef struct {
    Object base;
    Face *filters[MAX_FILTERS];
    int filterCount, running;
    intptr_t owner, notifyWindow, notifyInstance;
    int32_t style, visible, notifyMessage, left, top, width, height;
} Graph;

typedef struct {
    Object base;
    Face *graph;
} Builder;

static void say(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    fputs("ole32 stand-in: ", stderr);
    vfprintf(stderr, format, args);
    fputc('\n', stderr);
    va_end(args);
}

/* IUnknown of any COM object, foreign ones included */
typedef HRESULT (*QueryInterfaceFn)(void *, const GUID *, void **);
typedef unsigned long (*RefFn)(void *);
static void comAddRef(void *unknown) { ((RefFn)(*(void ***)unknown)[1])(unknown); }
static void comRelease(void *unknown) { ((RefFn)(*(void ***)unknown)[2])(unknown); }

static void *identity(void *unknown)
{
    void *result = NULL;
    if (((QueryInterfaceFn)(*(void ***)unknown)[0])(unknown, &IID_IUnknown, &result) == S_OK)
        comRelease(result);
    return result;
}

static HRESULT QueryInterface(Face *self, const GUID *iid, void **out)
{
    Object *object = self->object;
    int i;
    if (out == NULL)
        return E_POINTER;
    *out = NULL;
    for (i = 0; i < object->faceCount; i++)
        if (memcmp(iid, object->iids[i], sizeof(GUID)) == 0 || (i == 0 && memcmp(iid, &IID_IUnknown, sizeof(GUID)) == 0))
            *out = &object->faces[i];
    if (*out == NULL) {
        say("%s.QueryInterface {%08x-%04x-%04x-...}, E_NOINTERFACE", object->name, iid->d1, iid->d2, iid->d3);
        return E_NOINTERFACE;
    }
    object->refs++;
    return S_OK;
}

static unsigned long AddRef(Face *self)
{
    return (unsigned long)++self->object->refs;
}

static unsigned long Release(Face *self)
{
    Object *object = self->object;
    long refs = --object->refs;
    if (refs == 0) {
        say("%s released, freed", object->name);
        if (object->destroy)
            object->destroy(object);
        free(object);
    }
    return (unsigned long)refs;
}

static Graph *graphOf(Face *self) { return (Graph *)self->object; }

/* IGraphBuilder */
static HRESULT AddFilter(Face *self, Face *filter, const uint16_t *name)
{
    Graph *graph = graphOf(self);
    (void)name;
    if (filter == NULL)
        return E_POINTER;
    if (graph->filterCount == MAX_FILTERS)
        return E_OUTOFMEMORY;
    comAddRef(filter);
    graph->filters[graph->filterCount++] = filter;
    say("IGraphBuilder.AddFilter, %d filter(s)", graph->filterCount);
    return S_OK;
}

/* IMediaControl */
static HRESULT Run(Face *self)
{
    graphOf(self)->running = 1;
    say("IMediaControl.Run, running");
    return S_OK;
}

static HRESULT StopWhenReady(Face *self)
{
    graphOf(self)->running = 0;
    say("IMediaControl.StopWhenReady, stopped");
    return S_OK;
}

/* IVideoWindow */
static HRESULT put_WindowStyle(Face *self, int32_t style)
{
    graphOf(self)->style = style;
    say("IVideoWindow.put_WindowStyle 0x%08x", (unsigned)style);
    return S_OK;
}

static HRESULT put_Visible(Face *self, int32_t visible)
{
    graphOf(self)->visible = visible;
    say("IVideoWindow.put_Visible %s", visible ? "true" : "false");
    return S_OK;
}

static HRESULT put_Owner(Face *self, intptr_t owner)
{
    graphOf(self)->owner = owner;
    say("IVideoWindow.put_Owner %p", (void *)owner);
    return S_OK;
}

static HRESULT NotifyOwnerMessage(Face *self, intptr_t hwnd, int32_t message, intptr_t wParam, intptr_t lParam)
{
    (void)self; (void)hwnd; (void)wParam; (void)lParam;
    say("IVideoWindow.NotifyOwnerMessage 0x%04x", (unsigned)message);
    return S_OK;
}

static HRESULT SetWindowPosition(Face *self, int32_t left, int32_t top, int32_t width, int32_t height)
{
    Graph *graph = graphOf(self);
    graph->left = left;
    graph->top = top;
    graph->width = width;
    graph->height = height;
    say("IVideoWindow.SetWindowPosition %d,%d %dx%d", left, top, width, height);
    return S_OK;
}

/* IMediaEventEx: nothing is rendered, so no event is ever queued */
static HRESULT GetEvent(Face *self, int32_t *code, intptr_t *param1, intptr_t *param2, int32_t timeout)
{
    (void)self; (void)timeout;
    if (code == NULL || param1 == NULL || param2 == NULL)
        return E_POINTER;
    *code = 0;
    *param1 = *param2 = 0;
    say("IMediaEventEx.GetEvent, no event (E_ABORT)");
    return E_ABORT;
}

static HRESULT FreeEventParams(Face *self, int32_t code, intptr_t param1, intptr_t param2)
{
    (void)self; (void)code; (void)param1; (void)param2;
    say("IMediaEventEx.FreeEventParams");
    return S_OK;
}

static HRESULT SetNotifyWindow(Face *self, intptr_t hwnd, int32_t message, intptr_t instance)
{
    Graph *graph = graphOf(self);
    graph->notifyWindow = hwnd;
    graph->notifyMessage = message;
    graph->notifyInstance = instance;
    say("IMediaEventEx.SetNotifyWindow %p, message 0x%x", (void *)hwnd, (unsigned)message);
    return S_OK;
}

static void destroyGraph(Object *object)
{
    Graph *graph = (Graph *)object;
    while (graph->filterCount > 0)
        comRelease(graph->filters[--graph->filterCount]);
}

/* ICaptureGraphBuilder2 */
static HRESULT SetFiltergraph(Face *self, Face *graph)
{
    Builder *builder = (Builder *)self->object;
    if (graph == NULL)
        return E_POINTER;
    if (builder->graph != NULL)
        return E_UNEXPECTED;
    comAddRef(graph);
    builder->graph = graph;
    say("ICaptureGraphBuilder2.SetFiltergraph");
    return S_OK;
}

static HRESULT RenderStream(Face *self, const GUID *category, const GUID *type, void *source, Face *compressor, Face *renderer)
{
    Builder *builder = (Builder *)self->object;
    Graph *graph;
    int i;
    (void)category; (void)type; (void)compressor; (void)renderer;
    if (source == NULL)
        return E_POINTER;
    if (builder->graph == NULL)
        return E_UNEXPECTED;
    graph = graphOf(builder->graph);
    for (i = 0; i < graph->filterCount; i++)
        if (identity(graph->filters[i]) == identity(source)) {
            say("ICaptureGraphBuilder2.RenderStream, rendered");
            return S_OK;
        }
    say("ICaptureGraphBuilder2.RenderStream, source not in the graph");
    return VFW_E_NOT_IN_GRAPH;
}

static void destroyBuilder(Object *object)
{
    Builder *builder = (Builder *)object;
    if (builder->graph != NULL)
        comRelease(builder->graph);
}

/* ICreateDevEnum: these machines have no camera */
static HRESULT CreateClassEnumerator(Face *self, const GUID *category, void **enumerator, int32_t flags)
{
    (void)self; (void)category; (void)flags;
    if (enumerator == NULL)
        return E_POINTER;
    *enumerator = NULL;
    say("ICreateDevEnum.CreateClassEnumerator, no device (S_FALSE)");
    return S_FALSE;
}

static void *const graphBuilderVtbl[] = {QueryInterface, AddRef, Release, AddFilter};
static void *const mediaControlVtbl[] = {QueryInterface, AddRef, Release, Run, StopWhenReady};
static void *const videoWindowVtbl[] = {QueryInterface, AddRef, Release, put_WindowStyle, put_Visible, put_Owner,
                                        NotifyOwnerMessage, SetWindowPosition};
static void *const mediaEventExVtbl[] = {QueryInterface, AddRef, Release, GetEvent, FreeEventParams, SetNotifyWindow};
static void *const captureGraphBuilderVtbl[] = {QueryInterface, AddRef, Release, SetFiltergraph, RenderStream};
static void *const createDevEnumVtbl[] = {QueryInterface, AddRef, Release, CreateClassEnumerator};

static Object *create(size_t size, const char *name, void (*destroy)(Object *))
{
    Object *object = calloc(1, size);
    if (object != NULL) {
        object->name = name;
        object->refs = 1;
        object->destroy = destroy;
    }
    return object;
}

static void addFace(Object *object, const GUID *iid, void *const *vtbl)
{
    object->iids[object->faceCount] = iid;
    object->faces[object->faceCount].vtbl = vtbl;
    object->faces[object->faceCount++].object = object;
}

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    Object *object = NULL;
    HRESULT result;
    (void)outer; (void)context;
    if (out == NULL)
        return E_POINTER;
    *out = NULL;
    if (memcmp(clsid, &CLSID_FilterGraph, sizeof(GUID)) == 0) {
        if ((object = create(sizeof(Graph), "FilterGraph", destroyGraph)) != NULL) {
            addFace(object, &IID_IGraphBuilder, graphBuilderVtbl);
            addFace(object, &IID_IMediaControl, mediaControlVtbl);
            addFace(object, &IID_IVideoWindow, videoWindowVtbl);
            addFace(object, &IID_IMediaEventEx, mediaEventExVtbl);
        }
    } else if (memcmp(clsid, &CLSID_CaptureGraphBuilder2, sizeof(GUID)) == 0) {
        if ((object = create(sizeof(Builder), "CaptureGraphBuilder2", destroyBuilder)) != NULL)
            addFace(object, &IID_ICaptureGraphBuilder2, captureGraphBuilderVtbl);
    } else if (memcmp(clsid, &CLSID_SystemDeviceEnum, sizeof(GUID)) == 0) {
        if ((object = create(sizeof(Object), "CreateDevEnum", NULL)) != NULL)
            addFace(object, &IID_ICreateDevEnum, createDevEnumVtbl);
    } else {
        say("CoCreateInstance {%08x-%04x-%04x-...}, REGDB_E_CLASSNOTREG", clsid->d1, clsid->d2, clsid->d3);
        return REGDB_E_CLASSNOTREG;
    }
    if (object == NULL)
        return E_OUTOFMEMORY;
    say("CoCreateInstance %s", object->name);
    result = QueryInterface(&object->faces[0], iid, out);
    Release(&object->faces[0]);
    return result;
}

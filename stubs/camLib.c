/* Stand-in for camLib.dll, the camera library, and its two cameras: a device and its driver,
   which are not rebuilt here. It keeps plain state in memory so that Velbetor.Camlib can run.
   Its structs mirror src/nativeCamlib.cs field for field. Calls return 0 for success and
   non-zero when the library is not open or a camera or capture is unknown. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SPARES unsigned spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8

typedef struct { int id, max_capture_size; char descr[32]; SPARES; } CAM_IDENTIFICATION;
typedef struct { int cx, cy, dx, dy; SPARES; } CAM_WINDOW;
typedef struct { double redcomp, greencomp, bluecomp; } COLOUR_WEIGHT;
typedef struct { double pixelscale; COLOUR_WEIGHT pixelred, pixelgreen, pixelblue; } COLOUR_MATRIX;
typedef struct { int correction_type, spare1; COLOUR_MATRIX matrix; } COLOUR_CORRECTION_PARAMS;
typedef struct { double contrast, brightness; SPARES; } CAPTURE_COLOUR_ADJUSTMENT;
typedef struct {
    CAPTURE_COLOUR_ADJUSTMENT rgbColourAdjust, redColourAdjust, greenColourAdjust, blueColourAdjust;
    int greyscale, pad1; SPARES;
} CAPTURE_IMAGE_ADJUSTMENT;
typedef struct {
    CAPTURE_IMAGE_ADJUSTMENT image_adjustment; CAM_WINDOW cam;
    double gain, integration_time, rate;
    int cam_mode, capture_type, cam_format, res, frame_size, pad1; SPARES;
} CAPTURE_REQUIREMENT_PARAMS;
typedef struct {
    double flicker_frequency, nominal_gain, min_gain, max_gain, nominal_integration_time,
        min_integration_time, max_integration_time, gain_and_integration_time_ratio;
    int exposure_mode, num_filter_frames, pad1, pad2; SPARES;
} CAPTURE_AUTO_EXPOSURE_PARAMS;
typedef struct {
    CAPTURE_AUTO_EXPOSURE_PARAMS exposure; int adjust_mode, adjustment_type;
    double min_threshold, max_threshold; SPARES;
} CAPTURE_AUTO_ADJUST_PARAMS;
typedef struct { int total, sum, min, max, mean, clipped, pad2, pad3, bin[255]; SPARES; } CAPTURE_HISTOGRAM;
typedef struct {
    CAPTURE_REQUIREMENT_PARAMS paramset; CAPTURE_AUTO_ADJUST_PARAMS auto_adjust;
    CAPTURE_HISTOGRAM rgbHist, redHist, greenHist, blueHist;
    double focus; int frame_number; unsigned time_stamp; int num_missed_pixels, pad1;
    double frame_quality; int sync_valid, spare3, crc_errors, usb_errors;
    double actual_rate; unsigned us_time_stamp, spare8;
} CAPTURE_FRAME_INFO;
typedef struct { void *hwnd; int ox, oy, dx, dy, pad1; SPARES; } DEST_WINDOW;
typedef struct { int display_short_frames, pad1; SPARES; } CAPTURE_RENDER_CONFIG;
typedef struct { int sync_type, invert_logic, Capture, pad1; SPARES; } CAPTURE_SYNC_PARAMETERS;
typedef struct { unsigned char ch[10240]; } CAPTURE_FRAME_USER_DATA;
typedef struct { char Description[32]; int vertical_flip; SPARES, spare9, spare10, spare11; } CAMERA_SETTINGS;

#define NUM_CAMERAS 2

typedef struct {
    int id, max_capture_size;
    char descr[32];
    unsigned short registers[256];
} CAMERA;

typedef struct {
    unsigned camera, callback_context;
    int chain, control, callback;
    int overlay_coordinates, overlay_type, overlay_bitmap, overlay_x, overlay_y;
    unsigned overlay_colour;
    int cursor_coordinates, cursor_type, cursor_x, cursor_y;
    unsigned cursor_colour;
    double cursor_angle;
} CAPTURE;

static int is_open;
static CAMERA cameras[NUM_CAMERAS];
static CAPTURE **captures; /* handle h is captures[h - 1]; NULL once freed */
static unsigned num_captures;

static CAMERA *find_camera(unsigned id) {
    return is_open && id >= 1 && id <= NUM_CAMERAS ? &cameras[id - 1] : NULL;
}

static CAPTURE *find_capture(unsigned handle) {
    return is_open && handle >= 1 && handle <= num_captures ? captures[handle - 1] : NULL;
}

static void drop_captures(void) {
    for (unsigned i = 0; i < num_captures; i++)
        free(captures[i]);
    free(captures);
    captures = NULL;
    num_captures = 0;
}

void reset_cam(void) {
    drop_captures();
    memset(cameras, 0, sizeof cameras);
    for (int i = 0; i < NUM_CAMERAS; i++) {
        cameras[i].id = i + 1;
        cameras[i].max_capture_size = (i + 1) * 640 * 480;
        snprintf(cameras[i].descr, sizeof cameras[i].descr, "Stand-in camera %d", i + 1);
    }
}

unsigned open_cam(int client_type) {
    reset_cam();
    is_open = 1;
    return 0;
}

void close_cam(void) {
    drop_captures();
    is_open = 0;
}

unsigned num_cameras(void) {
    return is_open ? NUM_CAMERAS : 0;
}

unsigned enumerate_cameras(CAM_IDENTIFICATION *ident, unsigned num_idents) {
    unsigned n = num_idents < num_cameras() ? num_idents : num_cameras();
    for (unsigned i = 0; i < n; i++) {
        ident[i].id = cameras[i].id;
        ident[i].max_capture_size = cameras[i].max_capture_size;
        memcpy(ident[i].descr, cameras[i].descr, sizeof ident[i].descr);
    }
    return n;
}

unsigned get_camera_description(unsigned camera, char *desc, unsigned descr_len) {
    CAMERA *c = find_camera(camera);
    if (!c)
        return 1;
    snprintf(desc, descr_len, "%s", c->descr);
    return 0;
}

void set_register(unsigned camera, unsigned char reg, unsigned short data) {
    CAMERA *c = find_camera(camera);
    if (c)
        c->registers[reg] = data;
}

unsigned alloc_capture(unsigned camera) {
    if (!find_camera(camera))
        return 0;
    captures = realloc(captures, (num_captures + 1) * sizeof *captures);
    captures[num_captures] = calloc(1, sizeof(CAPTURE));
    captures[num_captures]->camera = camera;
    return ++num_captures;
}

unsigned get_capture_camera_id(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    return c ? c->camera : 0;
}

unsigned free_capture(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    free(c);
    captures[capture - 1] = NULL;
    return 0;
}

unsigned reset_capture(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    unsigned camera = c->camera;
    memset(c, 0, sizeof *c);
    c->camera = camera;
    return 0;
}

unsigned chain_capture(unsigned capture, int dest) {
    CAPTURE *c = find_capture(capture);
    if (!c || !find_capture((unsigned)dest))
        return 1;
    c->chain = dest;
    return 0;
}

unsigned capture_control(unsigned capture, int control_type) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->control = control_type;
    return 0;
}

unsigned force_capture(unsigned capture) {
    return find_capture(capture) ? 0 : 1;
}

unsigned flush_capture_buffer(unsigned capture) {
    return find_capture(capture) ? 0 : 1;
}

unsigned stop_capture_render(unsigned capture) {
    return find_capture(capture) ? 0 : 1;
}

unsigned capture_overlay(unsigned capture, int coordinate_type, int overlay_type, int bitmap_handle,
                         int cx, int cy, unsigned transparent_colour) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->overlay_coordinates = coordinate_type;
    c->overlay_type = overlay_type;
    c->overlay_bitmap = bitmap_handle;
    c->overlay_x = cx;
    c->overlay_y = cy;
    c->overlay_colour = transparent_colour;
    return 0;
}

unsigned capture_cursor(unsigned capture, int coordinate_type, int cursor_type, int cx, int cy,
                        unsigned cursor_colour, double angl) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->cursor_coordinates = coordinate_type;
    c->cursor_type = cursor_type;
    c->cursor_x = cx;
    c->cursor_y = cy;
    c->cursor_colour = cursor_colour;
    c->cursor_angle = angl;
    return 0;
}

/* The callback is kept and never called: an int cannot hold a 64-bit function pointer. */
unsigned hook_capture_callback(unsigned capture, unsigned context, int pCallback) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->callback_context = context;
    c->callback = pCallback;
    return 0;
}

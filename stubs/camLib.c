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
enum { CAPTURE_REPEAT = 3, CAPTURE_CONTROL_TYPE_PLAY = 2, CAPTURE_CONTROL_TYPE_FRAME_ADVANCE = 3 };
enum { CAM_SYNC_OFF = 0, COLOUR_CORRECTION_ON = 1, USER_DATA_SIZE = 10240 };
enum { CAM_RAW = 0, CAM_RGB32 = 1, CAM_RGB24 = 2, CAM_RGBBYTE = 20, CAM_RGBDOUBLE = 21, CAM_GREYBYTE = 22 };

typedef struct {
    int id, max_capture_size;
    char descr[32];
    int vertical_flip;
    unsigned short registers[256];
    unsigned sync;
    CAPTURE_SYNC_PARAMETERS sync_params;
} CAMERA;

typedef struct {
    unsigned camera, callback_context;
    int chain, control, callback;
    int overlay_coordinates, overlay_type, overlay_bitmap, overlay_x, overlay_y;
    unsigned overlay_colour;
    int cursor_coordinates, cursor_type, cursor_x, cursor_y;
    unsigned cursor_colour;
    double cursor_angle;
    CAPTURE_REQUIREMENT_PARAMS params;
    DEST_WINDOW dest;
    int rendering;
    CAPTURE_RENDER_CONFIG render_config;
    int frame_waiting;         /* a frame that capture_occured has not taken yet */
    unsigned char *frame;      /* the last frame, info.paramset.frame_size bytes */
    CAPTURE_FRAME_INFO info;   /* the last frame's info */
    CAPTURE_AUTO_ADJUST_PARAMS auto_adjust;
    COLOUR_CORRECTION_PARAMS colour_correction;
    unsigned char user_data[USER_DATA_SIZE]; /* kept with the current frame */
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
        if (captures[i])
            free(captures[i]->frame), free(captures[i]);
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
    free(c->frame);
    free(c);
    captures[capture - 1] = NULL;
    return 0;
}

unsigned reset_capture(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    unsigned camera = c->camera;
    free(c->frame);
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

static void count(CAPTURE_HISTOGRAM *h, int value) {
    if (h->total == 0 || value < h->min)
        h->min = value;
    if (value > h->max)
        h->max = value;
    h->total++;
    h->sum += value;
    if (value == 255)
        h->clipped++;
    else
        h->bin[value]++;
}

/* Writes one pixel in the capture's format: CAM_RAW as a 10-bit RGGB Bayer sample in two
   bytes, CAM_RGB32 as 0, r, g, b, CAM_RGBBYTE as a, r, g, b, CAM_RGBDOUBLE as four doubles
   a, r, g, b from 0 to 1, CAM_GREYBYTE as the mean of r, g and b. */
static unsigned char *write_pixel(unsigned char *out, int cam_format, int x, int y, const int *rgb) {
    switch (cam_format) {
    case CAM_RAW: {
        int sample = rgb[(x % 2) + (y % 2)] << 2;
        *out++ = sample & 255;
        *out++ = sample >> 8;
        break;
    }
    case CAM_RGB32: case CAM_RGBBYTE:
        *out++ = cam_format == CAM_RGB32 ? 0 : 255;
        /* fall through */
    case CAM_RGB24:
        for (int k = 0; k < 3; k++)
            *out++ = rgb[k];
        break;
    case CAM_RGBDOUBLE: {
        double argb[4] = { 1.0, rgb[0] / 255.0, rgb[1] / 255.0, rgb[2] / 255.0 };
        memcpy(out, argb, sizeof argb);
        out += sizeof argb;
        break;
    }
    case CAM_GREYBYTE:
        *out++ = (rgb[0] + rgb[1] + rgb[2]) / 3;
        break;
    }
    return out;
}

/* Each corrected value is pixelscale times the weighted sum of r, g and b, clamped to 0-255. */
static void correct_colour(const COLOUR_MATRIX *m, int *rgb) {
    const COLOUR_WEIGHT *weights[3] = { &m->pixelred, &m->pixelgreen, &m->pixelblue };
    double r = rgb[0], g = rgb[1], b = rgb[2];
    for (int k = 0; k < 3; k++) {
        double v = m->pixelscale * (weights[k]->redcomp * r + weights[k]->greencomp * g + weights[k]->bluecomp * b);
        rgb[k] = v < 0 ? 0 : v > 255 ? 255 : (int)(v + 0.5);
    }
}

/* Makes the capture's next frame: 8-bit r, g, b per pixel in a pattern that moves with x, y
   and the frame number, with its histograms. */
static void make_frame(CAPTURE *c) {
    CAPTURE_FRAME_INFO *info = &c->info;
    CAPTURE_HISTOGRAM *hists[4] = { &info->redHist, &info->greenHist, &info->blueHist, &info->rgbHist };
    int number = info->frame_number + 1;
    memset(info, 0, sizeof *info);
    info->paramset = c->params;
    info->frame_number = number;
    info->actual_rate = c->params.rate;
    info->auto_adjust = c->auto_adjust;
    info->sync_valid = cameras[c->camera - 1].sync_params.sync_type != CAM_SYNC_OFF;
    memset(c->user_data, 0, sizeof c->user_data);
    c->frame = realloc(c->frame, c->params.frame_size > 0 ? c->params.frame_size : 1);
    unsigned char *out = c->frame;
    for (int y = 0; y < c->params.cam.dy; y++)
        for (int x = 0; x < c->params.cam.dx; x++) {
            int rgb[3] = { (37 * x + 11 * y + 17 * number) & 255, (13 * x + 29 * y + 7 * number) & 255,
                           (5 * x * y + 3 * number) & 255 };
            if (c->colour_correction.correction_type == COLOUR_CORRECTION_ON)
                correct_colour(&c->colour_correction.matrix, rgb);
            for (int k = 0; k < 3; k++) {
                count(hists[k], rgb[k]);
                count(hists[3], rgb[k]);
            }
            out = write_pixel(out, c->params.cam_format, x, y, rgb);
        }
    for (int k = 0; k < 4; k++)
        hists[k]->mean = hists[k]->total ? hists[k]->sum / hists[k]->total : 0;
    c->frame_waiting = 1;
}

unsigned capture_control(unsigned capture, int control_type) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->control = control_type;
    if (control_type == CAPTURE_CONTROL_TYPE_FRAME_ADVANCE)
        make_frame(c);
    return 0;
}

unsigned force_capture(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    make_frame(c);
    return 0;
}

unsigned flush_capture_buffer(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->frame_waiting = 0;
    return 0;
}

/* Returns 1 and fills info when a new frame is there, else 0. While playing, each call makes
   a new frame. */
unsigned capture_occured(unsigned capture, CAPTURE_FRAME_INFO *info) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 0;
    if (c->control == CAPTURE_CONTROL_TYPE_PLAY)
        make_frame(c);
    if (!c->frame_waiting)
        return 0;
    c->frame_waiting = 0;
    *info = c->info;
    return 1;
}

unsigned get_frame_info(unsigned capture, CAPTURE_FRAME_INFO *info) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    *info = c->info;
    return 0;
}

unsigned copy_capture_buffer(unsigned capture, unsigned char *buffer, CAPTURE_FRAME_INFO *info) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    /* buffer holds the current set-up's frame_size, which a new set-up may have made smaller
       than the last frame. */
    if (c->frame)
        memcpy(buffer, c->frame, c->info.paramset.frame_size < c->params.frame_size
                                     ? c->info.paramset.frame_size : c->params.frame_size);
    *info = c->info;
    return 0;
}

static int bytes_per_pixel(int cam_format) {
    switch (cam_format) {
    case CAM_RAW: return 2;
    case CAM_RGB24: return 3;
    case CAM_RGB32: case CAM_RGBBYTE: return 4;
    case CAM_RGBDOUBLE: return 4 * sizeof(double);
    case CAM_GREYBYTE: return 1;
    }
    return 0;
}

static void keep_setup(CAPTURE *c, int cam_mode, double rate, const CAM_WINDOW *cam, int res,
                       double integration_time, double gain, int capture_type, int cam_format,
                       const CAPTURE_IMAGE_ADJUSTMENT *adj) {
    CAPTURE_REQUIREMENT_PARAMS *p = &c->params;
    p->image_adjustment = *adj;
    p->cam = *cam;
    p->gain = gain;
    p->integration_time = integration_time;
    p->rate = rate;
    p->cam_mode = cam_mode;
    p->capture_type = capture_type;
    p->cam_format = cam_format;
    p->res = res;
    p->frame_size = cam->dx * cam->dy * bytes_per_pixel(cam_format);
}

unsigned setup_capture(unsigned capture, int cam_mode, double rate, CAM_WINDOW *cam, int res,
                       double integration_time, double gain, int capture_type, int cam_format,
                       int *buff_size, CAPTURE_IMAGE_ADJUSTMENT *adj) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    keep_setup(c, cam_mode, rate, cam, res, integration_time, gain, capture_type, cam_format, adj);
    *buff_size = c->params.frame_size;
    return 0;
}

unsigned setup_timer_capture(unsigned capture, double rate, DEST_WINDOW *dest, int cam_mode,
                             CAM_WINDOW *cam, int res, double integration_time, double gain,
                             CAPTURE_IMAGE_ADJUSTMENT *adj) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    keep_setup(c, cam_mode, rate, cam, res, integration_time, gain, CAPTURE_REPEAT, CAM_RGB32, adj);
    c->dest = *dest;
    return 0;
}

unsigned get_capture_params(unsigned capture, CAPTURE_REQUIREMENT_PARAMS *params) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    *params = c->params;
    return 0;
}

unsigned start_capture_render(unsigned capture, DEST_WINDOW *dest) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->dest = *dest;
    c->rendering = 1;
    return 0;
}

unsigned stop_capture_render(unsigned capture) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->rendering = 0;
    return 0;
}

unsigned set_capture_render_config(unsigned capture, CAPTURE_RENDER_CONFIG *config) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->render_config = *config;
    return 0;
}

unsigned get_capture_render_config(unsigned capture, CAPTURE_RENDER_CONFIG *config) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    *config = c->render_config;
    return 0;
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

unsigned get_camera_id(const char *desc) {
    for (unsigned i = 0; i < num_cameras(); i++)
        if (strcmp(cameras[i].descr, desc) == 0)
            return cameras[i].id;
    return 0;
}

unsigned set_camera_description(unsigned camera, const char *desc) {
    CAMERA *c = find_camera(camera);
    if (!c)
        return 1;
    snprintf(c->descr, sizeof c->descr, "%s", desc);
    return 0;
}

unsigned get_camera_settings(unsigned camera, CAMERA_SETTINGS *settings) {
    CAMERA *c = find_camera(camera);
    if (!c)
        return 1;
    memcpy(settings->Description, c->descr, sizeof settings->Description);
    settings->vertical_flip = c->vertical_flip;
    return 0;
}

unsigned set_camera_settings(unsigned camera, CAMERA_SETTINGS *settings) {
    CAMERA *c = find_camera(camera);
    if (!c)
        return 1;
    snprintf(c->descr, sizeof c->descr, "%.31s", settings->Description);
    c->vertical_flip = settings->vertical_flip;
    return 0;
}

unsigned setup_sync(unsigned camera, unsigned sync, CAPTURE_SYNC_PARAMETERS *params) {
    CAMERA *c = find_camera(camera);
    if (!c)
        return 1;
    c->sync = sync;
    c->sync_params = *params;
    return 0;
}

unsigned setup_auto_adjust(unsigned capture, CAPTURE_AUTO_ADJUST_PARAMS *params) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->auto_adjust = *params;
    return 0;
}

unsigned get_auto_adjust_params(unsigned capture, CAPTURE_AUTO_ADJUST_PARAMS *params) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    *params = c->auto_adjust;
    return 0;
}

unsigned setup_colour_correction(unsigned capture, COLOUR_CORRECTION_PARAMS *params) {
    CAPTURE *c = find_capture(capture);
    if (!c)
        return 1;
    c->colour_correction = *params;
    return 0;
}

unsigned read_current_capture_user_data(unsigned capture, CAPTURE_FRAME_USER_DATA *dest, unsigned sz) {
    CAPTURE *c = find_capture(capture);
    if (!c || sz > USER_DATA_SIZE)
        return 1;
    memcpy(dest->ch, c->user_data, sz);
    return 0;
}

unsigned write_current_capture_user_data(unsigned capture, CAPTURE_FRAME_USER_DATA *src, unsigned sz) {
    CAPTURE *c = find_capture(capture);
    if (!c || sz > USER_DATA_SIZE)
        return 1;
    memcpy(c->user_data, src->ch, sz);
    return 0;
}

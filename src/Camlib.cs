/*
 * Exposes the exported functions of camLib.dll to managed code, together with enums and structs
 * for cameras, capture setup, per-frame information, rendering and user data. Exports that take
 * only numbers and enums are imported directly as public methods. Exports that take pointers are
 * imported privately under a _wrap name and reached through a public method of the plain name.
 * That method builds a nativeCamlib struct in a local, fills it from the caller's struct with a
 * convertManagedToNative overload and passes its address; for outputs it copies the local back
 * with convertNativeToManaged once the call returns. Pad and spare fields never cross in either
 * direction.
 */
namespace Velbetor {
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Has no fields, so the static methods keep no state between calls beyond what the library
    /// itself keeps. None of the imports in this class takes one of the managed structs below; only
    /// the converter overloads move their values to and from the native layouts, one field at a
    /// time.
    /// </summary>
    public class Camlib {
        
        // CAM_CLIENT_TYPES
        public enum CAM_CLIENT_TYPES : int {
            /// <summary>
            /// Passed by value to open_cam; as an int-backed enum it reaches the library as a
            /// 32-bit integer.
            /// </summary>
            CAM_CLIENT_WDM_TYPE = 1,
            CAM_CLIENT_USER_TYPE = 0,
        }
        
        // CAM_OPERATION_MODES
        public enum CAM_OPERATION_MODES : int {
            /// <summary>
            /// Given as cam_mode to setup_capture and setup_timer_capture. get_capture_params reads
            /// it back into CAPTURE_REQUIREMENT_PARAMS.cam_mode by casting the native value.
            /// </summary>
            CAM_HIGH_RES_HALF_SPEED = 1,
            CAM_STANDARD_RES_FULL_SPEED = 0,
        }
        
        // CAM_CAPTURE_TYPES
        public enum CAM_CAPTURE_TYPES : int {
            /// <summary>
            /// Chosen per capture through setup_capture's capture_type argument; get_capture_params
            /// reports the current value back by a cast.
            /// </summary>
            CAPTURE_REPEAT = 3,
            CAPTURE_ON_PROBE = 2,
            CAPTURE_IMMEDIATE = 1,
            CAPTURE_STOP = 0,
        }
        
        // CAM_FORMAT_TYPES
        public enum CAM_FORMAT_TYPES : int {
            CAM_GREYBYTE = 22,
            // All data non-premultiplied and doubles: 16 bytes per pixel: a, r, g, b
            CAM_RGBDOUBLE = 21,
            // All data non-premultiplied bytes: 4 bytes per pixel : a, r, g, b
            CAM_RGBBYTE = 20,
            CAM_RGB24 = 2,
            // Returns 32 bit image in x8r8g8b8 format - rgb ordered - add 0 as alpha
            CAM_RGB32 = 1,
            // As supplied from the camera - ie raw bayer format 10bits
            CAM_RAW = 0,
        }
        
        // CAPTURE_COORDINATE_TYPES
        public enum CAPTURE_COORDINATE_TYPES : int {
            /// <summary>
            /// Passed as coordinate_type to capture_overlay and capture_cursor, next to their cx
            /// and cy arguments, and held in the coordinate_type field of CAPTURE_CURSOR_DEF and
            /// CAPTURE_OVERLAY_DEF.
            /// </summary>
            CAPTURE_COORDINATE_WINDOW = 1,
            CAPTURE_COORDINATE_CAM = 0,
        }
        
        // CAPTURE_OVERLAY_TYPES
        public enum CAPTURE_OVERLAY_TYPES : int {
            /// <summary>
            /// Passed as overlay_type to capture_overlay; the numbers go to the library unchanged.
            /// </summary>
            CAPTURE_OVERLAY_ADJUSTED_HISTOGRAM = 3,
            CAPTURE_OVERLAY_RAW_HISTOGRAM = 2,
            CAPTURE_OVERLAY_STANDARD = 1,
            CAPTURE_OVERLAY_OFF = 0,
        }
        
        // CAPTURE_CURSOR_TYPES
        public enum CAPTURE_CURSOR_TYPES : int {
            // Draw a pair of dashed cross hairs terminating at the window edges
            CAPTURE_CURSOR_CROSS_HAIRS_DASHED = 2,
            // Draw a pair of cross hairs terminating at the window edges
            CAPTURE_CURSOR_CROSS_HAIRS = 1,
            CAPTURE_CURSOR_OFF = 0,
        }
        
        // COLOUR_CORRECTION_TYPES
        public enum COLOUR_CORRECTION_TYPES : int {
            /// <summary>
            /// The COLOUR_CORRECTION_PARAMS converter casts this to int for the native
            /// correction_type, so only the numeric value reaches the library.
            /// </summary>
            COLOUR_CORRECTION_ON = 1,
            COLOUR_CORRECTION_OFF = 0,
        }
        
        // CAM_SYNC_TYPES
        public enum CAM_SYNC_TYPES : int {
            /// <summary>
            /// The CAPTURE_SYNC_PARAMETERS converter casts this to int before setup_sync passes it
            /// on.
            /// </summary>
            CAM_SYNC_PULSE = 3,
            CAM_SYNC_CAPTURE_SET = 2,
            CAM_SYNC_CAPTURE_PULSE = 1,
            CAM_SYNC_OFF = 0,
        }
        
        // CAPTURE_IMAGE_ADUSTMENT_TYPES
        public enum CAPTURE_IMAGE_ADUSTMENT_TYPES : int {
            // both primary colours are adjusted by the same amount
            CAPTURE_IMAGE_ADJUSTMENT_COMBINED_COLOURS = 1,
            // each primary colour adjusted individually
            CAPTURE_IMAGE_ADJUSTMENT_PER_COLOUR = 0,
        }
        
        // CAPTURE_AUTO_EXPOSURE_MODES
        public enum CAPTURE_AUTO_EXPOSURE_MODES : int {
            // use a mix of gain and integration time (maintains current ratio)
            CAPTURE_AUTO_EXPOSURE_GAIN_AND_INTEGRATION_MIN_TO_MAX = 4,
            // use a mix of gain and integration time according to supplied ratio
            CAPTURE_AUTO_EXPOSURE_GAIN_AND_INTEGRATION_RATIO = 3,
            // only adjust integration time setting
            CAPTURE_AUTO_EXPOSURE_INTEGRATION_TIME = 2,
            // only adjust gain setting
            CAPTURE_AUTO_EXPOSURE_GAIN = 1,
            // auto exposure off
            CAPTURE_AUTO_EXPOSURE_OFF = 0,
        }
        
        // CAPTURE_AUTO_ADJUST_MODES
        public enum CAPTURE_AUTO_ADJUST_MODES : int {
            // turns ON
            CAPTURE_AUTO_ADJUST_ON = 1,
            // turns OFF
            CAPTURE_AUTO_ADJUST_OFF = 0,
        }
        
        // CAPTURE_CONTROL_TYPES
        public enum CAPTURE_CONTROL_TYPES : int {
            /// <summary>
            /// Passed directly to capture_control together with a capture number.
            /// </summary>
            CAPTURE_CONTROL_TYPE_FRAME_ADVANCE = 3,
            CAPTURE_CONTROL_TYPE_PLAY = 2,
            CAPTURE_CONTROL_TYPE_PAUSE = 1,
            CAPTURE_CONTROL_TYPE_STOP = 0,
        }
        
        // CAPTURE_CALLBACK_TYPES
        public enum CAPTURE_CALLBACK_TYPES : int {
            /// <summary>
            /// The values CAPTURE_CALLBACK_MSG.callback_type can hold; neither of them is zero, so
            /// a zeroed message matches no declared type.
            /// </summary>
            CAPTURE_CALLBACK_CAPTURE_ERROR = 2,
            CAPTURE_CALLBACK_CAPTURE_OCCURRED = 1,
        }
        
        // CAM_IDENTIFICATION
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAM_IDENTIFICATION {
            
            /// <summary>
            /// Set by enumerate_cameras from the matching native entry; id and max_capture_size are
            /// copied as plain ints.
            /// </summary>
            public int id;
            
            public int max_capture_size;
            
            /// <summary>
            /// Built by enumerate_cameras from the native characters, which are read up to the
            /// first zero byte.
            /// </summary>
            public string descr;
            
            /// <summary>
            /// enumerate_cameras never writes the spare fields, so they keep whatever the caller's
            /// array held, which is zero for a freshly created array.
            /// </summary>
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAM_WINDOW
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAM_WINDOW {
            
            /// <summary>
            /// Only cx, cy, dx and dy are copied into the native window by convertManagedToNative
            /// and back out by the CAPTURE_REQUIREMENT_PARAMS converter.
            /// </summary>
            public int cx;
            
            public int cy;
            
            public int dx;
            
            public int dy;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // COLOUR_WEIGHT
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct COLOUR_WEIGHT {
            
            /// <summary>
            /// setup_colour_correction copies the three weights one for one into the native
            /// COLOUR_WEIGHT; nothing in this class reads them back.
            /// </summary>
            public double redcomp;
            
            public double greencomp;
            
            public double bluecomp;
        }
        
        // COLOUR_MATRIX
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct COLOUR_MATRIX {
            
            /// <summary>
            /// Copied directly. The three weight rows after it go through the COLOUR_WEIGHT
            /// overload, one call per row.
            /// </summary>
            public double pixelscale;
            
            public COLOUR_WEIGHT pixelred;
            
            public COLOUR_WEIGHT pixelgreen;
            
            public COLOUR_WEIGHT pixelblue;
        }
        
        // COLOUR_CORRECTION_PARAMS
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct COLOUR_CORRECTION_PARAMS {
            
            /// <summary>
            /// Sent as its int value.
            /// </summary>
            public COLOUR_CORRECTION_TYPES correction_type;
            
            /// <summary>
            /// Not copied to the native layout.
            /// </summary>
            public int spare1;
            
            public COLOUR_MATRIX matrix;
        }
        
        // CAPTURE_REQUIREMENT_PARAMS
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_REQUIREMENT_PARAMS {

            /// <summary>
            /// get_capture_params fills greyscale and the brightness and contrast of all four
            /// colour adjustments; their pad and spare fields stay as the caller left them.
            /// </summary>
            public CAPTURE_IMAGE_ADJUSTMENT image_adjustment;
            
            public CAM_WINDOW cam;
            
            /// <summary>
            /// gain, integration_time and rate are doubles, copied unchanged from the native
            /// parameters.
            /// </summary>
            public double gain;
            
            public double integration_time;
            
            public double rate;
            
            public CAM_OPERATION_MODES cam_mode;
            
            public CAM_CAPTURE_TYPES capture_type;
            
            public CAM_FORMAT_TYPES cam_format;
            
            public int res;
            
            /// <summary>
            /// get_capture_params fills this from the native frame_size; the buffer handed to
            /// copy_capture_buffer is documented to need at least this many bytes.
            /// </summary>
            public int frame_size;
            
            /// <summary>
            /// Padding; no converter copies it.
            /// </summary>
            public System.Int32 pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_HISTOGRAM
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_HISTOGRAM {
            
            /// <summary>
            /// The six count fields are copied as ints; pad2 and pad3 are skipped.
            /// </summary>
            public int total;
            
            public int sum;
            
            public int min;
            
            public int max;
            
            public int mean;
            
            public int clipped;
            
            public int pad2;

            public int pad3;
            
            /// <summary>
            /// Each conversion replaces this with a new 255-element array. A reference to the
            /// previous array held elsewhere is not updated. The MarshalAs size matches the 255
            /// ints the converter copies.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=255)]
            public System.Int32[] bin;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_COLOUR_ADJUSTMENT
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_COLOUR_ADJUSTMENT {
            
            /// <summary>
            /// setup_capture and setup_timer_capture copy these doubles into the native adjustment,
            /// and get_capture_params reads them back.
            /// </summary>
            public double contrast;
            
            public double brightness;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_IMAGE_ADJUSTMENT
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_IMAGE_ADJUSTMENT {
            
            // all colours
            public CAPTURE_COLOUR_ADJUSTMENT rgbColourAdjust;
            
            public CAPTURE_COLOUR_ADJUSTMENT redColourAdjust;
            
            public CAPTURE_COLOUR_ADJUSTMENT greenColourAdjust;
            
            public CAPTURE_COLOUR_ADJUSTMENT blueColourAdjust;
            
            /// <summary>
            /// Copied as an int in both directions.
            /// </summary>
            public int greyscale;
            
            public int pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_AUTO_EXPOSURE_PARAMS
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_AUTO_EXPOSURE_PARAMS {
            
            /// <summary>
            /// All seven exposure doubles before the ratio cross unchanged in both directions, as
            /// does the ratio itself.
            /// </summary>
            public double flicker_frequency;
            
            public double nominal_gain;

            public double min_gain;
            
            public double max_gain;

            public double nominal_integration_time;
            
            public double min_integration_time;
            
            public double max_integration_time;
            // if you are applying a ratio, set this field ...this would be the ratio of gain to shutter
            public double gain_and_integration_time_ratio;

            /// <summary>
            /// Crosses as an int: cast on the way in and cast back to the enum on the way out. A
            /// number the library returns that matches no member survives as an undeclared enum
            /// value.
            /// </summary>
            public CAPTURE_AUTO_EXPOSURE_MODES exposure_mode;
            
            /// <summary>
            /// Copied as an int; the two pad fields after it are not.
            /// </summary>
            public int num_filter_frames;
            
            public System.Int32 pad1;
            
            public System.Int32 pad2;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_AUTO_ADJUST_PARAMS
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_AUTO_ADJUST_PARAMS {
            
            /// <summary>
            /// Converted in both directions through the nested CAPTURE_AUTO_EXPOSURE_PARAMS
            /// overloads.
            /// </summary>
            public CAPTURE_AUTO_EXPOSURE_PARAMS exposure;
            
            /// <summary>
            /// adjust_mode and adjustment_type cross as ints, with a cast on each side.
            /// </summary>
            public CAPTURE_AUTO_ADJUST_MODES adjust_mode;
            
            public CAPTURE_IMAGE_ADUSTMENT_TYPES adjustment_type;
            
            /// <summary>
            /// Both thresholds are copied as doubles in both directions.
            /// </summary>
            public double min_threshold;
            
            public double max_threshold;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_FRAME_INFO
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_FRAME_INFO {
            
            /// <summary>
            /// Filled by the CAPTURE_REQUIREMENT_PARAMS converter whenever capture_occured,
            /// get_frame_info or copy_capture_buffer returns, whatever its result.
            /// </summary>
            public CAPTURE_REQUIREMENT_PARAMS paramset;
            
            public CAPTURE_AUTO_ADJUST_PARAMS auto_adjust;
            
            /// <summary>
            /// Each of the four histograms gets its own new bin array on every conversion, so one
            /// frame-info read allocates four arrays of 255 ints.
            /// </summary>
            public CAPTURE_HISTOGRAM rgbHist;
            
            public CAPTURE_HISTOGRAM redHist;
            
            public CAPTURE_HISTOGRAM greenHist;
            
            public CAPTURE_HISTOGRAM blueHist;
            
            /// <summary>
            /// The fields from focus through us_time_stamp are copied one for one, except pad1,
            /// spare3 and spare8.
            /// </summary>
            public double focus;
            
            public int frame_number;
            
            /// <summary>
            /// time_stamp and us_time_stamp are both uint on both sides, so no sign conversion
            /// takes place.
            /// </summary>
            public uint time_stamp;
            
            public int num_missed_pixels;
            
            public System.Int32 pad1;
            
            public double frame_quality;
            
            public int sync_valid;
            
            public int spare3;
            
            public int crc_errors;
            
            public int usb_errors;
            
            public double actual_rate;
            
            public uint us_time_stamp;
            
            public uint spare8;
        }
        
        // DEST_WINDOW
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct DEST_WINDOW {
            
            /// <summary>
            /// This pointer-sized value is copied unchanged into the native DEST_WINDOW; the struct
            /// only carries it.
            /// </summary>
            public System.IntPtr hwnd;
            
            /// <summary>
            /// ox, oy, dx and dy are copied as ints; pad1 and the spares are not.
            /// </summary>
            public int ox;
            
            public int oy;
            
            public int dx;

            public int dy;
            
            public System.Int32 pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_RENDER_CONFIG
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_RENDER_CONFIG {
            
            /// <summary>
            /// The only field that set_capture_render_config sends and get_capture_render_config
            /// reads back.
            /// </summary>
            public int display_short_frames;
            
            public System.Int32 pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAMERA_SETTINGS
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAMERA_SETTINGS {
            /// <summary>
            /// Sent as at most 31 UTF-8 bytes plus a terminating zero, and read back up to the
            /// first zero byte. It must not be null when sent, because Encoding.GetBytes throws on
            /// a null string.
            /// </summary>
            public string Description;

            /// <summary>
            /// Copied as an int in both directions; the eleven spares are not.
            /// </summary>
            public int vertical_flip;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
            
            public uint spare9;
            
            public uint spare10;
            
            public uint spare11;
        }
        
        // CAPTURE_CURSOR_DEF
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_CURSOR_DEF {
            
            /// <summary>
            /// No converter in this class handles this struct; capture_cursor takes the same values
            /// as separate arguments.
            /// </summary>
            public CAPTURE_COORDINATE_TYPES coordinate_type;
            
            public CAPTURE_CURSOR_TYPES cursor_type;
            
            public int cx;
            
            public int cy;
            
            public double angle;
            
            /// <summary>
            /// capture_cursor takes its colour as uint while this field is int, so handing it over
            /// needs a cast; in an unchecked context the cast keeps the bits.
            /// </summary>
            public int colour;
            
            public System.Int32 pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }

        // CAPTURE_OVERLAY_DEF
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_OVERLAY_DEF {
            
            /// <summary>
            /// No converter here handles this struct either; capture_overlay takes these values as
            /// separate arguments and adds a bitmap_handle.
            /// </summary>
            public CAPTURE_COORDINATE_TYPES coordinate_type;
            
            public CAPTURE_OVERLAY_TYPES overlay_type;
            
            public int cx;
            
            public int cy;
            
            /// <summary>
            /// capture_overlay takes transparent_colour as uint while this field is int.
            /// </summary>
            public int transparent_colour;
            
            public System.Int32 pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_CALLBACK_MSG
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_CALLBACK_MSG {
            
            /// <summary>
            /// Holds one of the two CAPTURE_CALLBACK_TYPES values.
            /// </summary>
            public CAPTURE_CALLBACK_TYPES callback_type;
            
            public int param;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_SYNC_PARAMETERS
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_SYNC_PARAMETERS {
            
            /// <summary>
            /// Cast to int when setup_sync sends it.
            /// </summary>
            public CAM_SYNC_TYPES sync_type;
            
            public int invert_logic;

            /// <summary>
            /// Copied into the native Capture field, along with sync_type and invert_logic.
            /// </summary>
            public int Capture;
            
            public System.Int32 pad1;
            
            public uint spare1;
            
            public uint spare2;
            
            public uint spare3;
            
            public uint spare4;
            
            public uint spare5;
            
            public uint spare6;
            
            public uint spare7;
            
            public uint spare8;
        }
        
        // CAPTURE_REQUIREMENT_DEF
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_REQUIREMENT_DEF {
            
            /// <summary>
            /// No converter in this class reads or writes this struct.
            /// </summary>
            public int camera;
            
            /// <summary>
            /// An int, matching the int pCallback parameter of hook_capture_callback.
            /// </summary>
            public int pCallback;
            
            public CAPTURE_REQUIREMENT_PARAMS requirement;
            
            public CAPTURE_AUTO_ADJUST_PARAMS auto_adjust;
        }
        
        // CAPTURE_FRAME_USER_DATA
        [StructLayout(LayoutKind.Sequential, Pack=8)]
        public struct CAPTURE_FRAME_USER_DATA {
            
            /// <summary>
            /// Exactly 10240 bytes cross in each direction. For a write the array can be no longer
            /// than that; for a read an existing array needs room for all of it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=10240)]
            public byte[] ch;
        }
        
        [DllImportAttribute("camLib.dll", EntryPoint="open_cam")]
        public static extern uint open_cam(CAM_CLIENT_TYPES client_type) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="close_cam")]
        public static extern void close_cam() ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="reset_cam")]
        public static extern void reset_cam() ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="num_cameras")]
        public static extern uint num_cameras();
        
        /// <summary>
        /// Takes a camera number and returns a uint; the capture-level imports take a uint capture
        /// as their first argument.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="alloc_capture")]
        public static extern uint alloc_capture(uint camera);
        
        [DllImportAttribute("camLib.dll", EntryPoint="free_capture")]
        public static extern uint free_capture (uint capture) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="chain_capture")]
        public static extern uint chain_capture (uint capture, int dest );
        
        [DllImportAttribute("camLib.dll", EntryPoint="capture_control")]
        public static extern uint capture_control(uint capture, CAPTURE_CONTROL_TYPES control_type);
        
        /// <summary>
        /// Private. setup_capture copies its ref arguments into native locals and pins buff_size
        /// before calling this.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="setup_capture")]
        private static extern unsafe uint setup_capture_wrap(uint capture, CAM_OPERATION_MODES cam_mode, double rate, nativeCamlib.CAM_WINDOW* cam, int res, double integration_time, double gain, CAM_CAPTURE_TYPES capture_type, CAM_FORMAT_TYPES cam_format, int* buff_size, nativeCamlib.CAPTURE_IMAGE_ADJUSTMENT* adj) ;
        
        /// <summary>
        /// Private import behind setup_timer_capture. It takes a destination window and has no
        /// buffer-size output.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="setup_timer_capture")]
        private static extern unsafe uint setup_timer_capture_wrap(uint capture, double rate, nativeCamlib.DEST_WINDOW* dest, CAM_OPERATION_MODES cam_mode, nativeCamlib.CAM_WINDOW* cam, int res, double integration_time, double gain, nativeCamlib.CAPTURE_IMAGE_ADJUSTMENT* adj) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="reset_capture")]
        public static extern uint reset_capture (uint capture) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="start_capture_render")]
        private static extern unsafe uint start_capture_render_wrap(uint capture, nativeCamlib.DEST_WINDOW* dest) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="stop_capture_render")]
        public static extern uint stop_capture_render(uint capture);
        
        /// <summary>
        /// Writes a native frame info, which capture_occured then converts.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="capture_occured")]
        private static extern unsafe uint capture_occured_wrap(uint capture, nativeCamlib.CAPTURE_FRAME_INFO* info) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="capture_overlay")]
        public static extern uint capture_overlay(uint capture, CAPTURE_COORDINATE_TYPES coordinate_type, CAPTURE_OVERLAY_TYPES overlay_type, int bitmap_handle, int cx, int cy, uint transparent_colour) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="capture_cursor")]
        public static extern uint capture_cursor(uint capture, CAPTURE_COORDINATE_TYPES coordinate_type, CAPTURE_CURSOR_TYPES cursor_type, int cx, int cy, uint cursor_colour, double angl) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="force_capture")]
        public static extern uint force_capture(uint capture);
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_capture_params")]
        private static extern unsafe uint get_capture_params_wrap(uint capture, nativeCamlib.CAPTURE_REQUIREMENT_PARAMS* @params);
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_frame_info")]
        private static extern unsafe uint get_frame_info_wrap(uint capture, nativeCamlib.CAPTURE_FRAME_INFO* info);
        
        [DllImportAttribute("camLib.dll", EntryPoint="hook_capture_callback")]
        public static extern uint hook_capture_callback(uint capture, uint context, int pCallback);
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_capture_camera_id")]
        public static extern uint get_capture_camera_id(uint capture);
        
        /// <summary>
        /// Takes a raw byte pointer; copy_capture_buffer supplies it by pinning a managed array.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="copy_capture_buffer")]
        private static extern unsafe uint copy_capture_buffer_wrap(uint capture, byte* BufferPtr, nativeCamlib.CAPTURE_FRAME_INFO* info);
        
        [DllImportAttribute("camLib.dll", EntryPoint="flush_capture_buffer")]
        public static extern uint flush_capture_buffer (uint capture);
        
        [DllImportAttribute("camLib.dll", EntryPoint="setup_auto_adjust")]
        private static extern unsafe uint setup_auto_adjust_wrap(uint capture, nativeCamlib.CAPTURE_AUTO_ADJUST_PARAMS* @params) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_auto_adjust_params")]
        private static extern unsafe uint get_auto_adjust_params_wrap(uint capture, nativeCamlib.CAPTURE_AUTO_ADJUST_PARAMS* @params) ;
        
        /// <summary>
        /// Takes a camera rather than a capture, plus a separate sync number.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="setup_sync")]
        private static extern unsafe uint setup_sync_wrap(uint camera, uint sync, nativeCamlib.CAPTURE_SYNC_PARAMETERS* @params) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="set_capture_render_config")]
        private static extern unsafe uint set_capture_render_config_wrap(uint capture, nativeCamlib.CAPTURE_RENDER_CONFIG* config) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_capture_render_config")]
        private static extern unsafe uint get_capture_render_config_wrap(uint capture, nativeCamlib.CAPTURE_RENDER_CONFIG* config) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="setup_colour_correction")]
        private static extern unsafe uint setup_colour_correction_wrap(uint capture, nativeCamlib.COLOUR_CORRECTION_PARAMS* @params) ;
        
        /// <summary>
        /// sz is passed through unchanged; the native block always spans 10240 bytes on the managed
        /// side's reading.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="read_current_capture_user_data")]
        private static extern unsafe uint read_current_capture_user_data_wrap(uint capture, nativeCamlib.CAPTURE_FRAME_USER_DATA* dest, uint sz) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="write_current_capture_user_data")]
        private static extern unsafe uint write_current_capture_user_data_wrap(uint capture, nativeCamlib.CAPTURE_FRAME_USER_DATA* src, uint sz) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_camera_settings")]
        private static extern unsafe uint get_camera_settings_wrap(uint camera, nativeCamlib.CAMERA_SETTINGS* settings) ;
        
        [DllImportAttribute("camLib.dll", EntryPoint="set_camera_settings")]
        private static extern unsafe uint set_camera_settings_wrap(uint camera, nativeCamlib.CAMERA_SETTINGS* settings) ;
        
        /// <summary>
        /// Passes a byte register number and a 16-bit value straight through; it has no result
        /// code.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="set_register")]
        public static extern void set_register(uint camera, byte reg, ushort data);
        
        /// <summary>
        /// enumerate_cameras treats the result as the count of filled entries and copies that many.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="enumerate_cameras")]
        private static extern unsafe uint enumerate_cameras_wrap(nativeCamlib.CAM_IDENTIFICATION* ident, uint num_idents);
        
        [DllImportAttribute("camLib.dll", EntryPoint="get_camera_id")]
        private static extern unsafe uint get_camera_id_wrap(sbyte* desc);
        
        /// <summary>
        /// Writes into a caller-provided buffer of descr_len bytes.
        /// </summary>
        [DllImportAttribute("camLib.dll", EntryPoint="get_camera_description")]
        private static extern unsafe uint get_camera_description_wrap(uint camera, sbyte* desc, uint descr_len);
        
        [DllImportAttribute("camLib.dll", EntryPoint="set_camera_description")]
        private static extern unsafe uint set_camera_description_wrap(uint camera, sbyte* desc);
        /// <summary>
        /// Allocates a native array, lets the library fill it, then copies id, max_capture_size and
        /// descr from the first retVal entries into ident. ident must therefore hold at least that
        /// many elements.
        /// </summary>
        public unsafe static uint enumerate_cameras(CAM_IDENTIFICATION[] ident, uint num_idents) {
            uint allocSize;
            // 59652323 is the largest count whose product with 72 still fits in a uint. 59652323 ×
            // 72 = 4294967256, while 59652324 × 72 = 4294967328, which is past uint.MaxValue
            // (4294967295). Larger counts request uint.MaxValue rather than a wrapped, too-small
            // size.
            if (num_idents <= 59652323u) {
                // For example, num_idents = 4 gives 4 × 72 = 288 bytes.
                allocSize = num_idents * 72u;
            } else {
                allocSize = uint.MaxValue;
            }
            // NativeMemory.Alloc does not zero the block and throws OutOfMemoryException when it
            // cannot allocate it.
            nativeCamlib.CAM_IDENTIFICATION* pIdent = (nativeCamlib.CAM_IDENTIFICATION*) NativeMemory.Alloc(allocSize);
            // The result is read as int, so a value with the top bit set counts as negative and
            // nothing is copied.
            int retVal = (int) enumerate_cameras_wrap(pIdent, num_idents);
            // A zero or negative result skips the copy and leaves ident as it was.
            if (retVal > 0) {
                // ident[i] is an array element of struct type, so its fields are set in place in
                // the caller's array.
                for (int i = 0; i < retVal; i++) {
                    ident[i].id = pIdent[i].id;
                    ident[i].max_capture_size = pIdent[i].max_capture_size;
                    // Creates the managed text from the native characters, stopping at the first
                    // zero byte.
                    ident[i].descr = new String(pIdent[i].descr);
                }
            }
            // Freeing is safe here because each descr now holds its own managed copy.
            NativeMemory.Free(pIdent);
            // Cast back to uint, so a negative result is returned with its original bits.
            return (uint) retVal;
        }
        
        /// <summary>
        /// Fills desc only when the library returns 0. descr_len is both the native buffer size and
        /// the length limit given to the library.
        /// </summary>
        public unsafe static uint get_camera_description(uint camera, ref string desc, uint descr_len) {
            // The buffer is uninitialised native memory of exactly descr_len bytes. new String
            // reads up to the first zero byte, so the text must end inside it.
            sbyte* pDesc = (sbyte*) NativeMemory.Alloc(descr_len);
            uint retVal = get_camera_description_wrap(camera, pDesc, descr_len);
            // A failed call leaves the buffer unwritten, so desc is then empty.
            desc = retVal == 0 ? new String(pDesc) : "";
            // Freed on both paths; desc keeps a managed copy.
            NativeMemory.Free(pDesc);
            return retVal;
        }
        
        /// <summary>
        /// Managed entry point for setup_capture. cam and adj are copied to the native layouts;
        /// the library writes the frame size to buff_size.
        /// </summary>
        public unsafe static uint setup_capture(uint capture, CAM_OPERATION_MODES cam_mode, double rate, ref CAM_WINDOW cam, int res, double integration_time, double gain, CAM_CAPTURE_TYPES capture_type, CAM_FORMAT_TYPES cam_format, ref int buff_size, ref CAPTURE_IMAGE_ADJUSTMENT adj) {
            // The native locals receive only what the converters copy: the window's position and
            // size, the four colour adjustments and greyscale.
            nativeCamlib.CAM_WINDOW nativeCam;
            nativeCamlib.CAPTURE_IMAGE_ADJUSTMENT nativeAdj;
            convertManagedToNative(ref cam, &nativeCam);
            convertManagedToNative(ref adj, &nativeAdj);
            // buff_size lives in managed memory, so it is pinned for the call. The garbage
            // collector cannot move it while the library writes through the pointer, and the
            // written value is in the caller's variable once fixed ends.
            fixed (int* pBuffSize = &buff_size) {
                return setup_capture_wrap(capture, cam_mode, rate, &nativeCam, res, integration_time, gain, capture_type, cam_format, pBuffSize, &nativeAdj);
            }
        }
        
        /// <summary>
        /// Follows the setup_capture pattern with a destination window added and no size output;
        /// nothing is copied back to dest, cam or adj.
        /// </summary>
        public unsafe static uint setup_timer_capture(uint capture, double rate, ref DEST_WINDOW dest, CAM_OPERATION_MODES cam_mode, ref CAM_WINDOW cam, int res, double integration_time, double gain, ref CAPTURE_IMAGE_ADJUSTMENT adj) {
            nativeCamlib.DEST_WINDOW nativeDest;
            nativeCamlib.CAM_WINDOW nativeCam;
            nativeCamlib.CAPTURE_IMAGE_ADJUSTMENT nativeAdj;
            convertManagedToNative(ref dest, &nativeDest);
            convertManagedToNative(ref cam, &nativeCam);
            convertManagedToNative(ref adj, &nativeAdj);
            return setup_timer_capture_wrap(capture, rate, &nativeDest, cam_mode, &nativeCam, res, integration_time, gain, &nativeAdj);
        }
        
        /// <summary>
        /// Copies dest's handle, origin and size into a native local; dest itself is not updated.
        /// </summary>
        public unsafe static uint start_capture_render(uint capture, ref DEST_WINDOW dest) {
            nativeCamlib.DEST_WINDOW nativeDest;
            convertManagedToNative(ref dest, &nativeDest);
            return start_capture_render_wrap(capture, &nativeDest);
        }
        
        /// <summary>
        /// Only display_short_frames reaches the library.
        /// </summary>
        public unsafe static uint set_capture_render_config(uint capture, ref CAPTURE_RENDER_CONFIG config) {
            nativeCamlib.CAPTURE_RENDER_CONFIG nativeConfig;
            convertManagedToNative(ref config, &nativeConfig);
            return set_capture_render_config_wrap(capture, &nativeConfig);
        }
        
        /// <summary>
        /// Calls first and converts afterwards, so config is overwritten from the native local
        /// whatever the return code.
        /// </summary>
        public unsafe static uint get_capture_render_config(uint capture, ref CAPTURE_RENDER_CONFIG config) {
            nativeCamlib.CAPTURE_RENDER_CONFIG nativeConfig;
            uint retVal = get_capture_render_config_wrap(capture, &nativeConfig);
            convertNativeToManaged(ref config, &nativeConfig);
            return retVal;
        }
        
        public unsafe static uint get_capture_params(uint capture, ref CAPTURE_REQUIREMENT_PARAMS @params) {
            nativeCamlib.CAPTURE_REQUIREMENT_PARAMS nativeParams;
            uint retVal = get_capture_params_wrap(capture, &nativeParams);
            convertNativeToManaged(ref @params, &nativeParams);
            return retVal;
        }
        
        /// <summary>
        /// Returns 1 when a new frame has come, and info then describes it.
        /// </summary>
        public unsafe static uint capture_occured(uint capture, ref CAPTURE_FRAME_INFO info) {
            // info is converted after every call, whatever the return value.
            nativeCamlib.CAPTURE_FRAME_INFO nativeInfo;
            uint retVal = capture_occured_wrap(capture, &nativeInfo);
            convertNativeToManaged(ref info, &nativeInfo);
            return retVal;
        }
        
        /// <summary>
        /// Works like capture_occured but goes through get_frame_info; each call allocates four new
        /// 255-int bin arrays during conversion.
        /// </summary>
        public unsafe static uint get_frame_info(uint capture, ref CAPTURE_FRAME_INFO info) {
            nativeCamlib.CAPTURE_FRAME_INFO nativeInfo;
            uint retVal = get_frame_info_wrap(capture, &nativeInfo);
            convertNativeToManaged(ref info, &nativeInfo);
            return retVal;
        }
        
        /// <summary>
        /// buffer must hold at least the capture's frame_size bytes.
        /// </summary>
        public unsafe static uint copy_capture_buffer(uint capture, byte[] buffer, ref CAPTURE_FRAME_INFO info) {
            nativeCamlib.CAPTURE_FRAME_INFO nativeInfo;
            uint retVal;
            // fixed pins the array for the length of the call. A null or empty array yields a null
            // pointer, which is passed to the library as it is.
            fixed (byte* pBuffer = buffer) {
                retVal = copy_capture_buffer_wrap(capture, pBuffer, &nativeInfo);
            }
            // The conversion runs after the pin is released, because only the frame info needs
            // copying, not the pixel buffer.
            convertNativeToManaged(ref info, &nativeInfo);
            return retVal;
        }
        
        /// <summary>
        /// Returns the id of the camera whose description is desc, or 0 when none has it.
        /// </summary>
        public unsafe static uint get_camera_id(string desc) {
            // Allocates a null-terminated UTF-8 copy of desc in COM task memory; a null desc gives
            // IntPtr.Zero, which becomes a null pointer.
            IntPtr pDesc = Marshal.StringToCoTaskMemUTF8(desc);
            uint retVal = get_camera_id_wrap((sbyte*) pDesc);
            // Freed right after the call, so the library must not keep the pointer.
            Marshal.FreeCoTaskMem(pDesc);
            return retVal;
        }
        
        /// <summary>
        /// Uses the same UTF-8 round trip as get_camera_id and frees the copy once
        /// set_camera_description_wrap returns.
        /// </summary>
        public unsafe static uint set_camera_description(uint camera, string desc) {
            IntPtr pDesc = Marshal.StringToCoTaskMemUTF8(desc);
            uint retVal = set_camera_description_wrap(camera, (sbyte*) pDesc);
            Marshal.FreeCoTaskMem(pDesc);
            return retVal;
        }
        
        /// <summary>
        /// settings is overwritten from the native local after the call, whatever the return code.
        /// </summary>
        public unsafe static uint get_camera_settings(uint camera, ref CAMERA_SETTINGS settings) {
            nativeCamlib.CAMERA_SETTINGS nativeSettings;
            uint retVal = get_camera_settings_wrap(camera, &nativeSettings);
            convertNativeToManaged(ref settings, &nativeSettings);
            return retVal;
        }
        
        /// <summary>
        /// Description must be non-null; it is cut to 31 UTF-8 bytes before the call.
        /// </summary>
        public unsafe static uint set_camera_settings(uint camera, ref CAMERA_SETTINGS settings) {
            nativeCamlib.CAMERA_SETTINGS nativeSettings;
            convertManagedToNative(ref settings, &nativeSettings);
            return set_camera_settings_wrap(camera, &nativeSettings);
        }
        
        /// <summary>
        /// Sends the exposure block, both modes and both thresholds.
        /// </summary>
        public unsafe static uint setup_auto_adjust(uint capture, ref CAPTURE_AUTO_ADJUST_PARAMS @params) {
            nativeCamlib.CAPTURE_AUTO_ADJUST_PARAMS nativeParams;
            convertManagedToNative(ref @params, &nativeParams);
            return setup_auto_adjust_wrap(capture, &nativeParams);
        }
        
        /// <summary>
        /// Reads back the same fields that setup_auto_adjust sends; the enum fields receive casts
        /// of the native ints.
        /// </summary>
        public unsafe static uint get_auto_adjust_params(uint capture, ref CAPTURE_AUTO_ADJUST_PARAMS @params) {
            nativeCamlib.CAPTURE_AUTO_ADJUST_PARAMS nativeParams;
            uint retVal = get_auto_adjust_params_wrap(capture, &nativeParams);
            convertNativeToManaged(ref @params, &nativeParams);
            return retVal;
        }
        
        /// <summary>
        /// sync travels as a separate uint alongside the struct's sync_type.
        /// </summary>
        public unsafe static uint setup_sync(uint camera, uint sync, ref CAPTURE_SYNC_PARAMETERS @params) {
            nativeCamlib.CAPTURE_SYNC_PARAMETERS nativeParams;
            convertManagedToNative(ref @params, &nativeParams);
            return setup_sync_wrap(camera, sync, &nativeParams);
        }
        
        /// <summary>
        /// Sends correction_type and the whole matrix, but not spare1.
        /// </summary>
        public unsafe static uint setup_colour_correction(uint capture, ref COLOUR_CORRECTION_PARAMS @params) {
            nativeCamlib.COLOUR_CORRECTION_PARAMS nativeParams;
            convertManagedToNative(ref @params, &nativeParams);
            return setup_colour_correction_wrap(capture, &nativeParams);
        }
        
        /// <summary>
        /// dest.ch gets the whole 10240-byte block, of which the library fills the first sz bytes;
        /// it gets a new array when it has none.
        /// </summary>
        public unsafe static uint read_current_capture_user_data(uint capture, ref CAPTURE_FRAME_USER_DATA dest, uint sz) {
            nativeCamlib.CAPTURE_FRAME_USER_DATA nativeDest;
            uint retVal = read_current_capture_user_data_wrap(capture, &nativeDest, sz);
            convertNativeToManaged(ref dest, &nativeDest);
            return retVal;
        }
        
        /// <summary>
        /// src.ch is copied into a 10240-byte native local before the call. An array longer than
        /// that throws; a shorter one fills only its own length.
        /// </summary>
        public unsafe static uint write_current_capture_user_data(uint capture, ref CAPTURE_FRAME_USER_DATA src, uint sz) {
            nativeCamlib.CAPTURE_FRAME_USER_DATA nativeSrc;
            convertManagedToNative(ref src, &nativeSrc);
            return write_current_capture_user_data_wrap(capture, &nativeSrc, sz);
        }
        
        /// <summary>
        /// Copies the eight doubles and num_filter_frames, and turns the native mode back into the
        /// enum.
        /// </summary>
        private static unsafe void convertNativeToManaged(ref CAPTURE_AUTO_EXPOSURE_PARAMS managed, nativeCamlib.CAPTURE_AUTO_EXPOSURE_PARAMS* native) {

            managed.flicker_frequency = native->flicker_frequency;
            managed.nominal_gain = native->nominal_gain;
            managed.min_gain = native->min_gain;
            managed.max_gain = native->max_gain;
            managed.nominal_integration_time = native->nominal_integration_time;
            managed.min_integration_time = native->min_integration_time;
            managed.max_integration_time = native->max_integration_time;
            managed.gain_and_integration_time_ratio = native->gain_and_integration_time_ratio;
            managed.exposure_mode = ((CAPTURE_AUTO_EXPOSURE_MODES)(native->exposure_mode));
            managed.num_filter_frames = native->num_filter_frames;
        }
        
        /// <summary>
        /// Sets the adjust fields first, then fills the nested exposure block through the overload
        /// above.
        /// </summary>
        private static unsafe void convertNativeToManaged(ref CAPTURE_AUTO_ADJUST_PARAMS managed, nativeCamlib.CAPTURE_AUTO_ADJUST_PARAMS* native) {
            managed.adjustment_type = ((CAPTURE_IMAGE_ADUSTMENT_TYPES)(native->adjustment_type));
            managed.adjust_mode = ((CAPTURE_AUTO_ADJUST_MODES)(native->adjust_mode));
            managed.max_threshold = native->max_threshold;
            managed.min_threshold = native->min_threshold;
            convertNativeToManaged(ref managed.exposure, &native->exposure);

        }
        
        /// <summary>
        /// Fills rate, gain, integration time, both modes, the format, res, frame_size, the camera
        /// window and the image adjustment, skipping pad and spare fields throughout.
        /// </summary>
        private static unsafe void convertNativeToManaged(ref CAPTURE_REQUIREMENT_PARAMS managed, nativeCamlib.CAPTURE_REQUIREMENT_PARAMS* native) {

            managed.gain = native->gain;
            managed.integration_time = native->integration_time;
            managed.rate = native->rate;
            managed.cam_mode = ((CAM_OPERATION_MODES)(native->cam_mode));
            managed.capture_type = ((CAM_CAPTURE_TYPES)(native->capture_type));
            managed.cam_format = ((CAM_FORMAT_TYPES)(native->cam_format));
            managed.res = native->res;
            managed.frame_size = native->frame_size;
            managed.cam.cx = native->cam.cx;
            managed.cam.cy = native->cam.cy;
            managed.cam.dx = native->cam.dx;
            managed.cam.dy = native->cam.dy;
            managed.image_adjustment.greyscale = native->image_adjustment.greyscale;
            managed.image_adjustment.rgbColourAdjust.brightness = native->image_adjustment.rgbColourAdjust.brightness;
            managed.image_adjustment.rgbColourAdjust.contrast = native->image_adjustment.rgbColourAdjust.contrast;
            managed.image_adjustment.redColourAdjust.brightness = native->image_adjustment.redColourAdjust.brightness;
            managed.image_adjustment.redColourAdjust.contrast = native->image_adjustment.redColourAdjust.contrast;
            managed.image_adjustment.greenColourAdjust.brightness = native->image_adjustment.greenColourAdjust.brightness;
            managed.image_adjustment.greenColourAdjust.contrast = native->image_adjustment.greenColourAdjust.contrast;
            managed.image_adjustment.blueColourAdjust.brightness = native->image_adjustment.blueColourAdjust.brightness;
            managed.image_adjustment.blueColourAdjust.contrast = native->image_adjustment.blueColourAdjust.contrast;
        }
        
        /// <summary>
        /// Writes position and size into the native window; its spares are left untouched.
        /// </summary>
        private static unsafe void convertManagedToNative(ref CAM_WINDOW managed, nativeCamlib.CAM_WINDOW* native) {
            native->cx = managed.cx;
            native->cy = managed.cy;
            native->dx = managed.dx;
            native->dy = managed.dy;
        }
        
        private static unsafe void convertManagedToNative(ref CAPTURE_COLOUR_ADJUSTMENT managed, nativeCamlib.CAPTURE_COLOUR_ADJUSTMENT* native) {
            native->contrast = managed.contrast;
            native->brightness = managed.brightness;
        }
        
        /// <summary>
        /// Fills the four colour adjustments through the overload above, then greyscale; pad1 and
        /// the spares are not written.
        /// </summary>
        private static unsafe void convertManagedToNative(ref CAPTURE_IMAGE_ADJUSTMENT managed, nativeCamlib.CAPTURE_IMAGE_ADJUSTMENT* native) {
            convertManagedToNative(ref managed.rgbColourAdjust, &native->rgbColourAdjust);
            convertManagedToNative(ref managed.redColourAdjust, &native->redColourAdjust);
            convertManagedToNative(ref managed.greenColourAdjust, &native->greenColourAdjust);
            convertManagedToNative(ref managed.blueColourAdjust, &native->blueColourAdjust);
            native->greyscale = managed.greyscale;
        }
        
        private static unsafe void convertManagedToNative(ref DEST_WINDOW managed, nativeCamlib.DEST_WINDOW* native) {
            native->hwnd = managed.hwnd;
            native->ox = managed.ox;
            native->oy = managed.oy;
            native->dx = managed.dx;
            native->dy = managed.dy;
        }
        
        private static unsafe void convertManagedToNative(ref CAPTURE_RENDER_CONFIG managed, nativeCamlib.CAPTURE_RENDER_CONFIG* native) {
            native->display_short_frames = managed.display_short_frames;
        }
        
        private static unsafe void convertNativeToManaged(ref CAPTURE_RENDER_CONFIG managed, nativeCamlib.CAPTURE_RENDER_CONFIG* native) {
            managed.display_short_frames = native->display_short_frames;
        }
        
        /// <summary>
        /// Copies the counts and all 255 bins; the pad and spare fields are not copied.
        /// </summary>
        private static unsafe void convertNativeToManaged(ref CAPTURE_HISTOGRAM managed, nativeCamlib.CAPTURE_HISTOGRAM* native) {
            managed.total = native->total;
            managed.sum = native->sum;
            managed.min = native->min;
            managed.max = native->max;
            managed.mean = native->mean;
            managed.clipped = native->clipped;
            // A span over the native buffer of 255 ints; ToArray makes a new managed copy, so the
            // native local can go away after the call.
            managed.bin = new Span<int>(native->bin, 255).ToArray();
        }
        
        /// <summary>
        /// Covers each nested block in turn (parameters, auto-adjust settings, the four
        /// histograms), then the frame counters, quality and timing fields.
        /// </summary>
        private static unsafe void convertNativeToManaged(ref CAPTURE_FRAME_INFO managed, nativeCamlib.CAPTURE_FRAME_INFO* native) {
            convertNativeToManaged(ref managed.paramset, &native->paramset);
            convertNativeToManaged(ref managed.auto_adjust, &native->auto_adjust);
            convertNativeToManaged(ref managed.rgbHist, &native->rgbHist);
            convertNativeToManaged(ref managed.redHist, &native->redHist);
            convertNativeToManaged(ref managed.greenHist, &native->greenHist);
            convertNativeToManaged(ref managed.blueHist, &native->blueHist);
            managed.focus = native->focus;
            managed.frame_number = native->frame_number;
            managed.time_stamp = native->time_stamp;
            managed.num_missed_pixels = native->num_missed_pixels;
            managed.frame_quality = native->frame_quality;
            managed.sync_valid = native->sync_valid;
            managed.crc_errors = native->crc_errors;
            managed.usb_errors = native->usb_errors;
            managed.actual_rate = native->actual_rate;
            managed.us_time_stamp = native->us_time_stamp;
        }
        
        /// <summary>
        /// Description goes to the library as null-terminated UTF-8 text cut to 31 bytes.
        /// </summary>
        private static unsafe void convertManagedToNative(ref CAMERA_SETTINGS managed, nativeCamlib.CAMERA_SETTINGS* native) {
            // GetBytes throws ArgumentNullException when Description is null.
            byte[] text = System.Text.Encoding.UTF8.GetBytes(managed.Description);
            // Leaves room for the terminator. A 40-byte description is cut to 31 bytes with the
            // zero at index 31, so the native field must hold 32 bytes; a 10-byte one is copied
            // whole with the zero at index 10.
            int length = Math.Min(text.Length, 31);
            // Marshal.Copy writes only length bytes and leaves the rest of the native field as it
            // was.
            Marshal.Copy(text, 0, (IntPtr) native->Description, length);
            native->Description[length] = 0;
            native->vertical_flip = managed.vertical_flip;
        }
        
        private static unsafe void convertNativeToManaged(ref CAMERA_SETTINGS managed, nativeCamlib.CAMERA_SETTINGS* native) {
            // Reads the native field up to its first zero byte.
            managed.Description = new String(native->Description);
            managed.vertical_flip = native->vertical_flip;
        }
        
        private static unsafe void convertManagedToNative(ref CAPTURE_AUTO_EXPOSURE_PARAMS managed, nativeCamlib.CAPTURE_AUTO_EXPOSURE_PARAMS* native) {
            native->flicker_frequency = managed.flicker_frequency;
            native->nominal_gain = managed.nominal_gain;
            native->min_gain = managed.min_gain;
            native->max_gain = managed.max_gain;
            native->nominal_integration_time = managed.nominal_integration_time;
            native->min_integration_time = managed.min_integration_time;
            native->max_integration_time = managed.max_integration_time;
            native->gain_and_integration_time_ratio = managed.gain_and_integration_time_ratio;
            native->exposure_mode = ((int)(managed.exposure_mode));
            native->num_filter_frames = managed.num_filter_frames;
        }
        
        private static unsafe void convertManagedToNative(ref CAPTURE_AUTO_ADJUST_PARAMS managed, nativeCamlib.CAPTURE_AUTO_ADJUST_PARAMS* native) {
            convertManagedToNative(ref managed.exposure, &native->exposure);
            native->adjust_mode = ((int)(managed.adjust_mode));
            native->adjustment_type = ((int)(managed.adjustment_type));
            native->min_threshold = managed.min_threshold;
            native->max_threshold = managed.max_threshold;
        }
        
        private static unsafe void convertManagedToNative(ref CAPTURE_SYNC_PARAMETERS managed, nativeCamlib.CAPTURE_SYNC_PARAMETERS* native) {
            // sync_type is flattened to int for the native layout.
            native->sync_type = ((int)(managed.sync_type));
            native->invert_logic = managed.invert_logic;
            native->Capture = managed.Capture;
        }
        
        private static unsafe void convertManagedToNative(ref COLOUR_WEIGHT managed, nativeCamlib.COLOUR_WEIGHT* native) {
            native->redcomp = managed.redcomp;
            native->greencomp = managed.greencomp;
            native->bluecomp = managed.bluecomp;
        }
        
        private static unsafe void convertManagedToNative(ref COLOUR_CORRECTION_PARAMS managed, nativeCamlib.COLOUR_CORRECTION_PARAMS* native) {
            // correction_type is flattened to int; spare1 is not written.
            native->correction_type = ((int)(managed.correction_type));
            native->matrix.pixelscale = managed.matrix.pixelscale;
            convertManagedToNative(ref managed.matrix.pixelred, &native->matrix.pixelred);
            convertManagedToNative(ref managed.matrix.pixelgreen, &native->matrix.pixelgreen);
            convertManagedToNative(ref managed.matrix.pixelblue, &native->matrix.pixelblue);
        }
        
        private static unsafe void convertManagedToNative(ref CAPTURE_FRAME_USER_DATA managed, nativeCamlib.CAPTURE_FRAME_USER_DATA* native) {
            // This CopyTo throws ArgumentException if ch holds more than 10240 bytes. With fewer,
            // the bytes past its length keep whatever the native local held.
            managed.ch.CopyTo(new Span<byte>(native->ch, 10240));
        }
        
        private static unsafe void convertNativeToManaged(ref CAPTURE_FRAME_USER_DATA managed, nativeCamlib.CAPTURE_FRAME_USER_DATA* native) {
            if (managed.ch == null) {
                managed.ch = new byte[10240];
            }
            // Copies the full block, so an existing ch shorter than 10240 bytes makes CopyTo throw
            // ArgumentException, while a longer one keeps its bytes past 10240.
            new Span<byte>(native->ch, 10240).CopyTo(managed.ch);
        }
    }
}

// Native layouts of the camLib.dll structs: blittable mirrors of the managed structs in
// Camlib.cs with the same fields in the same order, enums as int, strings and arrays as fixed
// buffers.
namespace Velbetor.nativeCamlib {
    using System;
    using System.Runtime.InteropServices;

    // CAM_IDENTIFICATION
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public unsafe struct CAM_IDENTIFICATION {
        /// <summary>
        /// Every field is 4 or 1 bytes wide, so Pack=8 adds no padding: id and max_capture_size
        /// take 8 bytes, descr 32 and the spares 32, giving 72 in all.
        /// </summary>
        public int id;
        public int max_capture_size;
        /// <summary>
        /// descr is 32 one-byte sbyte slots, not two-byte .NET chars, so text has to be converted
        /// to bytes going in and out.
        /// </summary>
        public fixed sbyte descr[32];
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAM_WINDOW
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAM_WINDOW {
        /// <summary>
        /// In the tests, frame sizes depend only on dx and dy (dx × dy × bytes per pixel). cx and
        /// cy are stored and read back but do not change the size.
        /// </summary>
        public int cx;
        public int cy;
        public int dx;
        public int dy;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // COLOUR_WEIGHT
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct COLOUR_WEIGHT {
        public double redcomp;
        public double greencomp;
        public double bluecomp;
    }

    // COLOUR_MATRIX
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct COLOUR_MATRIX {
        /// <summary>
        /// Each COLOUR_WEIGHT holds the input red, green and blue weights for one output channel.
        /// In the tests, pixelscale 1 with pixelred.bluecomp, pixelgreen.greencomp and
        /// pixelblue.redcomp set to 1 swaps red and blue.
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
        /// correction_type and spare1 together fill 8 bytes, so matrix, which opens with a double,
        /// starts at offset 8 with no implicit gap.
        /// </summary>
        public int correction_type;
        public int spare1;
        public COLOUR_MATRIX matrix;
    }

    // CAPTURE_COLOUR_ADJUSTMENT
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_COLOUR_ADJUSTMENT {
        /// <summary>
        /// Two doubles plus eight spares make this 48 bytes, a multiple of 8, so the four copies in
        /// CAPTURE_IMAGE_ADJUSTMENT pack back to back.
        /// </summary>
        public double contrast;
        public double brightness;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_IMAGE_ADJUSTMENT
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_IMAGE_ADJUSTMENT {
        public CAPTURE_COLOUR_ADJUSTMENT rgbColourAdjust;
        public CAPTURE_COLOUR_ADJUSTMENT redColourAdjust;
        public CAPTURE_COLOUR_ADJUSTMENT greenColourAdjust;
        public CAPTURE_COLOUR_ADJUSTMENT blueColourAdjust;
        /// <summary>
        /// greyscale and pad1 fill 8 bytes after the four 48-byte adjustments (192), so the spares
        /// start at 200 and the struct is 232 bytes.
        /// </summary>
        public int greyscale;
        public int pad1;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_REQUIREMENT_PARAMS
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_REQUIREMENT_PARAMS {
        public CAPTURE_IMAGE_ADJUSTMENT image_adjustment;
        public CAM_WINDOW cam;
        public double gain;
        public double integration_time;
        public double rate;
        public int cam_mode;
        public int capture_type;
        public int cam_format;
        public int res;
        public int frame_size;
        /// <summary>
        /// pad1 rounds the five ints to 24 bytes, so after the three doubles end at 304 the spares
        /// start at 328, an 8-byte boundary.
        /// </summary>
        public int pad1;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_AUTO_EXPOSURE_PARAMS
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_AUTO_EXPOSURE_PARAMS {
        public double flicker_frequency;
        public double nominal_gain;
        public double min_gain;
        public double max_gain;
        public double nominal_integration_time;
        public double min_integration_time;
        public double max_integration_time;
        public double gain_and_integration_time_ratio;
        /// <summary>
        /// These four ints add 16 bytes to the eight doubles' 64, keeping the struct at 112 bytes,
        /// a multiple of 8.
        /// </summary>
        public int exposure_mode;
        public int num_filter_frames;
        public int pad1;
        public int pad2;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_AUTO_ADJUST_PARAMS
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_AUTO_ADJUST_PARAMS {
        public CAPTURE_AUTO_EXPOSURE_PARAMS exposure;
        /// <summary>
        /// adjust_mode and adjustment_type fill 8 bytes after the 112-byte exposure block, so
        /// min_threshold lands at offset 120 on an 8-byte boundary.
        /// </summary>
        public int adjust_mode;
        public int adjustment_type;
        public double min_threshold;
        public double max_threshold;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_HISTOGRAM
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public unsafe struct CAPTURE_HISTOGRAM {
        /// <summary>
        /// There are no doubles here, so the struct is 4-aligned: 32 header bytes, 1020 for bin and
        /// 32 for the spares give 1084.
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
        /// bin has 255 entries, one fewer than the 256 values a byte can hold.
        /// </summary>
        public fixed int bin[255];
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_FRAME_INFO
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_FRAME_INFO {
        public CAPTURE_REQUIREMENT_PARAMS paramset;
        public CAPTURE_AUTO_ADJUST_PARAMS auto_adjust;
        /// <summary>
        /// The four histograms span 4 × 1084 = 4336 bytes, a multiple of 8, so focus stays
        /// 8-aligned without padding.
        /// </summary>
        public CAPTURE_HISTOGRAM rgbHist;
        public CAPTURE_HISTOGRAM redHist;
        public CAPTURE_HISTOGRAM greenHist;
        public CAPTURE_HISTOGRAM blueHist;
        public double focus;
        public int frame_number;
        public uint time_stamp;
        public int num_missed_pixels;
        /// <summary>
        /// pad1 brings the ints after focus to four (16 bytes), so frame_quality stays on an 8-byte
        /// boundary. sync_valid through usb_errors do the same for actual_rate.
        /// </summary>
        public int pad1;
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
        /// hwnd is pointer-sized, so every later offset here differs between 32-bit and 64-bit
        /// processes.
        /// </summary>
        public IntPtr hwnd;
        public int ox;
        public int oy;
        public int dx;
        public int dy;
        /// <summary>
        /// pad1 makes six ints, 24 bytes, which on a 64-bit process puts the spares at offset 32.
        /// </summary>
        public int pad1;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_RENDER_CONFIG
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_RENDER_CONFIG {
        public int display_short_frames;
        public int pad1;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_SYNC_PARAMETERS
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct CAPTURE_SYNC_PARAMETERS {
        public int sync_type;
        public int invert_logic;
        public int Capture;
        public int pad1;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8;
    }

    // CAPTURE_FRAME_USER_DATA
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public unsafe struct CAPTURE_FRAME_USER_DATA {
        /// <summary>
        /// The whole struct is one 10240-byte block with no header, so the byte count passed with
        /// it sets how much is used.
        /// </summary>
        public fixed byte ch[10240];
    }

    // CAMERA_SETTINGS
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public unsafe struct CAMERA_SETTINGS {
        /// <summary>
        /// Description is 32 one-byte slots, the same width as descr in CAM_IDENTIFICATION.
        /// </summary>
        public fixed sbyte Description[32];
        public int vertical_flip;
        public uint spare1, spare2, spare3, spare4, spare5, spare6, spare7, spare8, spare9, spare10, spare11;
    }
}

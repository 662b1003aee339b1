/*
 * Drives the static Camlib calls against the library's single shared state, checking return codes
 * and what later reads give back. xUnit builds a new CamlibTests for each test, so the constructor
 * reopens the library before each one, and every test assumes it starts with the two default
 * cameras. Most calls return 0 on success and non-zero on failure. alloc_capture and get_camera_id
 * instead return a handle or id, with 0 meaning none, and capture_occured returns 1 when a frame
 * is waiting.
 */
using System;
using Velbetor;
using Xunit;
using static Velbetor.Camlib;

// The camera-library stand-in keeps one global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CamlibTests {
    public CamlibTests() {
        // open_cam must return 0 here, or every test fails before its body runs.
        Assert.Equal(0u, open_cam(CAM_CLIENT_TYPES.CAM_CLIENT_USER_TYPE));
    }

    [Fact]
    public void OpenResetAndClose() {
        Assert.Equal(2u, num_cameras());
        uint capture = alloc_capture(1);
        set_camera_description(1, "Bench");
        // reset_cam drops live captures, so the handle now maps to camera 0. It also restores
        // default descriptions but keeps the two cameras.
        reset_cam();
        Assert.Equal(0u, get_capture_camera_id(capture));
        Assert.Equal(1u, get_camera_id("Stand-in camera 1"));
        Assert.Equal(2u, num_cameras());
        // close_cam empties the camera list, after which alloc_capture fails with handle 0.
        close_cam();
        Assert.Equal(0u, num_cameras());
        Assert.Equal(0u, alloc_capture(1));
    }

    [Fact]
    public void EnumerateCameras() {
        var ident = new CAM_IDENTIFICATION[3];
        // The array holds three slots but only two cameras exist, so the return is the number
        // filled, not the array length.
        Assert.Equal(2u, enumerate_cameras(ident, 3));
        Assert.Equal(new[] { 1, 2 }, new[] { ident[0].id, ident[1].id });
        Assert.Equal("Stand-in camera 2", ident[1].descr);
        Assert.True(ident[0].max_capture_size > 0);

        close_cam();
        var closed = new CAM_IDENTIFICATION[1];
        closed[0].descr = "kept";
        // With the library closed, nothing is written: the preset "kept" survives and the count is
        // 0.
        Assert.Equal(0u, enumerate_cameras(closed, 1));
        Assert.Equal("kept", closed[0].descr);
    }

    [Fact]
    public void GetCameraDescription() {
        string desc = null;
        Assert.Equal(0u, get_camera_description(1, ref desc, 32));
        Assert.Equal("Stand-in camera 1", desc);
        // A maximum of 6 yields five characters, "Stand", leaving one slot spare.
        Assert.Equal(0u, get_camera_description(1, ref desc, 6));
        Assert.Equal("Stand", desc);
        // An unknown camera fails and also sets the output to an empty string rather than leaving
        // the old text.
        Assert.NotEqual(0u, get_camera_description(9, ref desc, 32));
        Assert.Equal("", desc);
    }

    [Fact]
    public void AllocateChainAndFreeCaptures() {
        uint first = alloc_capture(1), second = alloc_capture(2);
        Assert.NotEqual(0u, first);
        Assert.NotEqual(first, second);
        // Camera 3 does not exist among the two, so no handle is allocated.
        Assert.Equal(0u, alloc_capture(3));
        Assert.Equal(2u, get_capture_camera_id(second));
        Assert.Equal(0u, chain_capture(first, (int) second));
        // chain_capture takes the second handle as an int and rejects one that was never
        // allocated.
        Assert.NotEqual(0u, chain_capture(first, 99));
        Assert.Equal(0u, free_capture(first));
        // Freeing twice fails, and a freed handle then reports camera 0 and can no longer be
        // chained to.
        Assert.NotEqual(0u, free_capture(first));
        Assert.Equal(0u, get_capture_camera_id(first));
        Assert.NotEqual(0u, chain_capture(second, (int) first));
    }

    [Fact]
    public void CaptureCallsNeedALiveCapture() {
        uint capture = alloc_capture(1);
        var cam = new CAM_WINDOW { dx = 2, dy = 2 };
        var adj = new CAPTURE_IMAGE_ADJUSTMENT();
        var dest = new DEST_WINDOW();
        var config = new CAPTURE_RENDER_CONFIG();
        var @params = new CAPTURE_REQUIREMENT_PARAMS();
        var info = new CAPTURE_FRAME_INFO();
        var adjust = new CAPTURE_AUTO_ADJUST_PARAMS();
        var colour = new COLOUR_CORRECTION_PARAMS();
        var data = new CAPTURE_FRAME_USER_DATA();
        int size = 0;
        // Each capture call runs once with the live handle, expecting 0, and once with the
        // never-allocated 99, expecting exactly 1.
        foreach (uint handle in new[] { capture, 99u }) {
            uint expected = handle == capture ? 0u : 1u;
            Assert.Equal(expected, setup_capture(handle, CAM_OPERATION_MODES.CAM_STANDARD_RES_FULL_SPEED, 30, ref cam, 0, 0.01, 1, CAM_CAPTURE_TYPES.CAPTURE_IMMEDIATE, CAM_FORMAT_TYPES.CAM_RGB24, ref size, ref adj));
            Assert.Equal(expected, setup_timer_capture(handle, 30, ref dest, CAM_OPERATION_MODES.CAM_STANDARD_RES_FULL_SPEED, ref cam, 0, 0.01, 1, ref adj));
            Assert.Equal(expected, start_capture_render(handle, ref dest));
            Assert.Equal(expected, set_capture_render_config(handle, ref config));
            Assert.Equal(expected, get_capture_render_config(handle, ref config));
            Assert.Equal(expected, get_capture_params(handle, ref @params));
            Assert.Equal(expected, get_frame_info(handle, ref info));
            Assert.Equal(expected, copy_capture_buffer(handle, new byte[16], ref info));
            Assert.Equal(expected, setup_auto_adjust(handle, ref adjust));
            Assert.Equal(expected, get_auto_adjust_params(handle, ref adjust));
            Assert.Equal(expected, setup_colour_correction(handle, ref colour));
            Assert.Equal(expected, write_current_capture_user_data(handle, ref data, 4));
            Assert.Equal(expected, read_current_capture_user_data(handle, ref data, 4));
            Assert.Equal(expected, capture_control(handle, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_PLAY));
            Assert.Equal(expected, capture_overlay(handle, CAPTURE_COORDINATE_TYPES.CAPTURE_COORDINATE_CAM, CAPTURE_OVERLAY_TYPES.CAPTURE_OVERLAY_STANDARD, 0, 10, 20, 0xffffff));
            Assert.Equal(expected, capture_cursor(handle, CAPTURE_COORDINATE_TYPES.CAPTURE_COORDINATE_WINDOW, CAPTURE_CURSOR_TYPES.CAPTURE_CURSOR_CROSS_HAIRS, 5, 6, 0xff0000, 45.0));
            Assert.Equal(expected, hook_capture_callback(handle, 7, 1234));
        }
    }

    /// <summary>
    /// Sets up with deliberately non-default values (origin, rate 25, gain 2.5, integration 0.02,
    /// greyscale, red contrast) so that reads can prove each one is stored. size receives the
    /// frame's byte count.
    /// </summary>
    static uint SetUpCapture(uint camera, CAM_FORMAT_TYPES format, int dx, int dy, ref int size) {
        uint capture = alloc_capture(camera);
        var cam = new CAM_WINDOW { cx = 1, cy = 2, dx = dx, dy = dy };
        var adj = new CAPTURE_IMAGE_ADJUSTMENT { greyscale = 1 };
        adj.redColourAdjust.contrast = 1.5;
        Assert.Equal(0u, setup_capture(capture, CAM_OPERATION_MODES.CAM_HIGH_RES_HALF_SPEED, 25, ref cam, 1, 0.02, 2.5, CAM_CAPTURE_TYPES.CAPTURE_ON_PROBE, format, ref size, ref adj));
        return capture;
    }

    [Fact]
    public void SetUpACaptureAndReadItBack() {
        int size = 0;
        uint capture = SetUpCapture(1, CAM_FORMAT_TYPES.CAM_RGB24, 4, 3, ref size);
        // RGB24 takes 3 bytes per pixel: 4 × 3 × 3 = 36.
        Assert.Equal(36, size);
        var @params = new CAPTURE_REQUIREMENT_PARAMS();
        Assert.Equal(0u, get_capture_params(capture, ref @params));
        Assert.Equal((1, 2, 4, 3), (@params.cam.cx, @params.cam.cy, @params.cam.dx, @params.cam.dy));
        Assert.Equal((2.5, 0.02, 25.0), (@params.gain, @params.integration_time, @params.rate));
        Assert.Equal(CAM_FORMAT_TYPES.CAM_RGB24, @params.cam_format);
        Assert.Equal(CAM_CAPTURE_TYPES.CAPTURE_ON_PROBE, @params.capture_type);
        Assert.Equal(CAM_OPERATION_MODES.CAM_HIGH_RES_HALF_SPEED, @params.cam_mode);
        Assert.Equal((1.5, 1), (@params.image_adjustment.redColourAdjust.contrast, @params.image_adjustment.greyscale));
        Assert.Equal(36, @params.frame_size);
    }

    [Fact]
    public void TakeFrames() {
        int size = 0;
        // 40 × 10 = 400 pixels, so size is 1200 bytes.
        uint capture = SetUpCapture(1, CAM_FORMAT_TYPES.CAM_RGB24, 40, 10, ref size);
        var info = new CAPTURE_FRAME_INFO();
        // Nothing is waiting before force_capture. Afterwards capture_occured returns 1 and fills
        // info, with actual_rate equal to the setup rate of 25.
        Assert.Equal(0u, capture_occured(capture, ref info));
        Assert.Equal(0u, force_capture(capture));
        Assert.Equal(1u, capture_occured(capture, ref info));
        Assert.Equal(1, info.frame_number);
        Assert.Equal(25.0, info.actual_rate);

        var buffer = new byte[size];
        Assert.Equal(0u, copy_capture_buffer(capture, buffer, ref info));
        var bins = new int[256];
        // Every third byte from 0 is the red channel in RGB24 order. Values 0 to 254 must match
        // redHist.bin and the count of 255s must match clipped.
        for (int i = 0; i < buffer.Length; i += 3) {
            bins[buffer[i]]++;
        }
        Assert.Equal(bins[..255], info.redHist.bin);
        Assert.Equal(bins[255], info.redHist.clipped);
        // Red counts 400 samples, one per pixel, while rgbHist counts all three channels: 3 × 400
        // = 1200.
        Assert.Equal(400, info.redHist.total);
        Assert.Equal(1200, info.rgbHist.total);

        force_capture(capture);
        // Flushing discards the frame just forced, so no frame is reported afterwards.
        Assert.Equal(0u, flush_capture_buffer(capture));
        Assert.Equal(0u, capture_occured(capture, ref info));

        capture_control(capture, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_PLAY);
        Assert.Equal(1u, capture_occured(capture, ref info));
        Assert.Equal(1u, capture_occured(capture, ref info));
        // Frame numbering counts the flushed frame too: 1 forced, 2 forced and flushed, then 3 and
        // 4 from the two polls after PLAY.
        Assert.Equal(4, info.frame_number);
        capture_control(capture, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_STOP);
        Assert.Equal(0u, capture_occured(capture, ref info));
        // After STOP no new frame arrives, but get_frame_info still returns the last frame, number
        // 4.
        Assert.Equal(0u, get_frame_info(capture, ref info));
        Assert.Equal(4, info.frame_number);
    }

    [Fact]
    public void TimerCaptureRendersWithItsConfig() {
        uint capture = alloc_capture(2);
        var dest = new DEST_WINDOW { dx = 320, dy = 240 };
        var cam = new CAM_WINDOW { dx = 8, dy = 6 };
        var adj = new CAPTURE_IMAGE_ADJUSTMENT();
        Assert.Equal(0u, setup_timer_capture(capture, 15, ref dest, CAM_OPERATION_MODES.CAM_STANDARD_RES_FULL_SPEED, ref cam, 0, 0.01, 1, ref adj));
        var @params = new CAPTURE_REQUIREMENT_PARAMS();
        get_capture_params(capture, ref @params);
        // setup_timer_capture picks repeat capture and RGB32 itself, so the frame is 8 × 6 × 4 =
        // 192 bytes.
        Assert.Equal((CAM_CAPTURE_TYPES.CAPTURE_REPEAT, CAM_FORMAT_TYPES.CAM_RGB32, 8 * 6 * 4), (@params.capture_type, @params.cam_format, @params.frame_size));

        Assert.Equal(0u, start_capture_render(capture, ref dest));
        var config = new CAPTURE_RENDER_CONFIG { display_short_frames = 1 };
        Assert.Equal(0u, set_capture_render_config(capture, ref config));
        var read = new CAPTURE_RENDER_CONFIG();
        Assert.Equal(0u, get_capture_render_config(capture, ref read));
        Assert.Equal(1, read.display_short_frames);
        Assert.Equal(0u, stop_capture_render(capture));
    }

    [Fact]
    public void FindAndRenameACamera() {
        Assert.Equal(2u, get_camera_id("Stand-in camera 2"));
        Assert.Equal(0u, set_camera_description(2, "Bench camera"));
        Assert.Equal(2u, get_camera_id("Bench camera"));
        // Renaming replaces the old description for lookup, and an unmatched description yields id
        // 0.
        Assert.Equal(0u, get_camera_id("Stand-in camera 2"));
        string desc = null;
        get_camera_description(2, ref desc, 32);
        Assert.Equal("Bench camera", desc);
    }

    [Fact]
    public void CameraSettingsAreKept() {
        var settings = new CAMERA_SETTINGS { Description = new string('x', 40), vertical_flip = 1 };
        Assert.Equal(0u, set_camera_settings(1, ref settings));
        var read = new CAMERA_SETTINGS();
        Assert.Equal(0u, get_camera_settings(1, ref read));
        // The 40-character description comes back cut to 31 characters, fitting the 32-byte field,
        // and vertical_flip is kept.
        Assert.Equal((new string('x', 31), 1), (read.Description, read.vertical_flip));
        Assert.NotEqual(0u, get_camera_settings(9, ref read));
    }

    [Fact]
    public void AutoAdjustIsKeptAndShownInFrames() {
        uint capture = alloc_capture(1);
        var adjust = new CAPTURE_AUTO_ADJUST_PARAMS { adjust_mode = CAPTURE_AUTO_ADJUST_MODES.CAPTURE_AUTO_ADJUST_ON, adjustment_type = CAPTURE_IMAGE_ADUSTMENT_TYPES.CAPTURE_IMAGE_ADJUSTMENT_COMBINED_COLOURS, min_threshold = 0.1, max_threshold = 0.9 };
        adjust.exposure.exposure_mode = CAPTURE_AUTO_EXPOSURE_MODES.CAPTURE_AUTO_EXPOSURE_GAIN;
        adjust.exposure.max_gain = 8;
        Assert.Equal(0u, setup_auto_adjust(capture, ref adjust));
        var read = new CAPTURE_AUTO_ADJUST_PARAMS();
        Assert.Equal(0u, get_auto_adjust_params(capture, ref read));
        var info = new CAPTURE_FRAME_INFO();
        force_capture(capture);
        get_frame_info(capture, ref info);
        // The same settings must come back both from get_auto_adjust_params and in the auto_adjust
        // of a frame taken afterwards.
        foreach (var got in new[] { read, info.auto_adjust }) {
            Assert.Equal((adjust.adjust_mode, adjust.adjustment_type, 0.1, 0.9), (got.adjust_mode, got.adjustment_type, got.min_threshold, got.max_threshold));
            Assert.Equal((CAPTURE_AUTO_EXPOSURE_MODES.CAPTURE_AUTO_EXPOSURE_GAIN, 8.0), (got.exposure.exposure_mode, got.exposure.max_gain));
        }
    }

    [Fact]
    public void SyncShowsInFrames() {
        uint synced = alloc_capture(1), free = alloc_capture(2);
        var sync = new CAPTURE_SYNC_PARAMETERS { sync_type = CAM_SYNC_TYPES.CAM_SYNC_PULSE };
        Assert.Equal(0u, setup_sync(1, 1, ref sync));
        var info = new CAPTURE_FRAME_INFO();
        force_capture(synced);
        get_frame_info(synced, ref info);
        // Sync set up here shows in frames from the capture on camera 1 only; the capture on
        // camera 2 reports sync_valid 0.
        Assert.Equal(1, info.sync_valid);
        force_capture(free);
        get_frame_info(free, ref info);
        Assert.Equal(0, info.sync_valid);
    }

    [Fact]
    public void ColourCorrectionSwapsRedAndBlue() {
        int size = 0;
        // Both captures share camera and setup, and the comparison relies on them producing the
        // same pixels before correction.
        uint plain = SetUpCapture(1, CAM_FORMAT_TYPES.CAM_RGB24, 16, 4, ref size);
        uint swapped = SetUpCapture(1, CAM_FORMAT_TYPES.CAM_RGB24, 16, 4, ref size);
        var correction = new COLOUR_CORRECTION_PARAMS { correction_type = COLOUR_CORRECTION_TYPES.COLOUR_CORRECTION_ON };
        correction.matrix.pixelscale = 1;
        correction.matrix.pixelred.bluecomp = 1;
        correction.matrix.pixelgreen.greencomp = 1;
        correction.matrix.pixelblue.redcomp = 1;
        Assert.Equal(0u, setup_colour_correction(swapped, ref correction));
        byte[] before = new byte[size], after = new byte[size];
        var info = new CAPTURE_FRAME_INFO();
        force_capture(plain);
        force_capture(swapped);
        copy_capture_buffer(plain, before, ref info);
        copy_capture_buffer(swapped, after, ref info);
        for (int i = 0; i < size; i += 3) {
            // With the swap matrix, each corrected pixel's red is the plain pixel's blue and vice
            // versa, while green is unchanged.
            Assert.Equal((before[i + 2], before[i + 1], before[i]), (after[i], after[i + 1], after[i + 2]));
        }
    }

    [Fact]
    public void UserDataIsWrittenAndReadBack() {
        uint capture = alloc_capture(1);
        // The managed struct holds ch as an array, so it must be allocated at full size before
        // bytes are set.
        var data = new CAPTURE_FRAME_USER_DATA { ch = new byte[10240] };
        data.ch[0] = 7;
        data.ch[2] = 9;
        Assert.Equal(0u, write_current_capture_user_data(capture, ref data, 3));
        var read = new CAPTURE_FRAME_USER_DATA();
        Assert.Equal(0u, read_current_capture_user_data(capture, ref read, 3));
        // Only the 3 bytes written are carried over; byte 3 stays 0.
        Assert.Equal(new byte[] { 7, 0, 9, 0 }, read.ch[..4]);
        // 10241 is one byte more than the 10240-byte block, so the write is refused.
        Assert.NotEqual(0u, write_current_capture_user_data(capture, ref data, 10241));
    }
}

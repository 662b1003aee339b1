using System;
using Velbetor;
using Xunit;
using static Velbetor.Camlib;

// The camera-library stand-in keeps one global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CamlibTests {
    public CamlibTests() {
        Assert.Equal(0u, open_cam(CAM_CLIENT_TYPES.CAM_CLIENT_USER_TYPE));
    }

    [Fact]
    public void OpenResetAndClose() {
        Assert.Equal(2u, num_cameras());
        uint capture = alloc_capture(1);
        reset_cam();
        Assert.Equal(0u, get_capture_camera_id(capture));
        Assert.Equal(2u, num_cameras());
        close_cam();
        Assert.Equal(0u, num_cameras());
        Assert.Equal(0u, alloc_capture(1));
    }

    [Fact]
    public void EnumerateCameras() {
        var ident = new CAM_IDENTIFICATION[3];
        Assert.Equal(2u, enumerate_cameras(ident, 3));
        Assert.Equal(new[] { 1, 2 }, new[] { ident[0].id, ident[1].id });
        Assert.Equal("Stand-in camera 2", ident[1].descr);
        Assert.True(ident[0].max_capture_size > 0);

        close_cam();
        var closed = new CAM_IDENTIFICATION[1];
        closed[0].descr = "kept";
        Assert.Equal(0u, enumerate_cameras(closed, 1));
        Assert.Equal("kept", closed[0].descr);
    }

    [Fact]
    public void GetCameraDescription() {
        string desc = null;
        Assert.Equal(0u, get_camera_description(1, ref desc, 32));
        Assert.Equal("Stand-in camera 1", desc);
        Assert.Equal(0u, get_camera_description(1, ref desc, 6));
        Assert.Equal("Stand", desc);
        Assert.NotEqual(0u, get_camera_description(9, ref desc, 32));
        Assert.Equal("", desc);
    }

    [Fact]
    public void AllocateChainAndFreeCaptures() {
        uint first = alloc_capture(1), second = alloc_capture(2);
        Assert.NotEqual(0u, first);
        Assert.NotEqual(first, second);
        Assert.Equal(0u, alloc_capture(3));
        Assert.Equal(2u, get_capture_camera_id(second));
        Assert.Equal(0u, chain_capture(first, (int) second));
        Assert.NotEqual(0u, chain_capture(first, 99));
        Assert.Equal(0u, free_capture(first));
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
        int size = 0;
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
            Assert.Equal(expected, capture_control(handle, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_PLAY));
            Assert.Equal(expected, capture_overlay(handle, CAPTURE_COORDINATE_TYPES.CAPTURE_COORDINATE_CAM, CAPTURE_OVERLAY_TYPES.CAPTURE_OVERLAY_STANDARD, 0, 10, 20, 0xffffff));
            Assert.Equal(expected, capture_cursor(handle, CAPTURE_COORDINATE_TYPES.CAPTURE_COORDINATE_WINDOW, CAPTURE_CURSOR_TYPES.CAPTURE_CURSOR_CROSS_HAIRS, 5, 6, 0xff0000, 45.0));
            Assert.Equal(expected, hook_capture_callback(handle, 7, 1234));
        }
    }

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
        uint capture = SetUpCapture(1, CAM_FORMAT_TYPES.CAM_RGB24, 40, 10, ref size);
        var info = new CAPTURE_FRAME_INFO();
        Assert.Equal(0u, capture_occured(capture, ref info));
        Assert.Equal(0u, force_capture(capture));
        Assert.Equal(1u, capture_occured(capture, ref info));
        Assert.Equal(1, info.frame_number);
        Assert.Equal(25.0, info.actual_rate);

        var buffer = new byte[size];
        Assert.Equal(0u, copy_capture_buffer(capture, buffer, ref info));
        var bins = new int[256];
        for (int i = 0; i < buffer.Length; i += 3) {
            bins[buffer[i]]++;
        }
        Assert.Equal(bins[..255], info.redHist.bin);
        Assert.Equal(bins[255], info.redHist.clipped);
        Assert.Equal(400, info.redHist.total);
        Assert.Equal(1200, info.rgbHist.total);

        force_capture(capture);
        Assert.Equal(0u, flush_capture_buffer(capture));
        Assert.Equal(0u, capture_occured(capture, ref info));

        capture_control(capture, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_PLAY);
        Assert.Equal(1u, capture_occured(capture, ref info));
        Assert.Equal(1u, capture_occured(capture, ref info));
        Assert.Equal(4, info.frame_number);
        capture_control(capture, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_STOP);
        Assert.Equal(0u, capture_occured(capture, ref info));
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
        Assert.Equal((CAM_CAPTURE_TYPES.CAPTURE_REPEAT, CAM_FORMAT_TYPES.CAM_RGB32, 8 * 6 * 4), (@params.capture_type, @params.cam_format, @params.frame_size));

        Assert.Equal(0u, start_capture_render(capture, ref dest));
        var config = new CAPTURE_RENDER_CONFIG { display_short_frames = 1 };
        Assert.Equal(0u, set_capture_render_config(capture, ref config));
        var read = new CAPTURE_RENDER_CONFIG();
        Assert.Equal(0u, get_capture_render_config(capture, ref read));
        Assert.Equal(1, read.display_short_frames);
        Assert.Equal(0u, stop_capture_render(capture));
    }
}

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
    public void CaptureControlsNeedALiveCapture() {
        uint capture = alloc_capture(1);
        foreach (uint handle in new[] { capture, 99u }) {
            uint expected = handle == capture ? 0u : 1u;
            Assert.Equal(expected, capture_control(handle, CAPTURE_CONTROL_TYPES.CAPTURE_CONTROL_TYPE_PLAY));
            Assert.Equal(expected, capture_overlay(handle, CAPTURE_COORDINATE_TYPES.CAPTURE_COORDINATE_CAM, CAPTURE_OVERLAY_TYPES.CAPTURE_OVERLAY_STANDARD, 0, 10, 20, 0xffffff));
            Assert.Equal(expected, capture_cursor(handle, CAPTURE_COORDINATE_TYPES.CAPTURE_COORDINATE_WINDOW, CAPTURE_CURSOR_TYPES.CAPTURE_CURSOR_CROSS_HAIRS, 5, 6, 0xff0000, 45.0));
            Assert.Equal(expected, hook_capture_callback(handle, 7, 1234));
        }
    }
}

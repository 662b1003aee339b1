/*
 * The handle from alloc_capture threads through setup, capture, copy and free, and the capture is
 * freed before close_cam so nothing outlives the library session. The buffer size comes from the
 * library itself rather than from the window arithmetic.
 */
using System;
using static Velbetor.Camlib;

// Opens the camera library, lists its cameras and takes one small frame from the first.
open_cam(CAM_CLIENT_TYPES.CAM_CLIENT_USER_TYPE);
var cameras = new CAM_IDENTIFICATION[num_cameras()];
uint count = enumerate_cameras(cameras, (uint) cameras.Length);
for (int i = 0; i < count; i++) {
    Console.WriteLine($"camera {cameras[i].id}: {cameras[i].descr}");
}

uint capture = alloc_capture((uint) cameras[0].id);
var window = new CAM_WINDOW { dx = 64, dy = 48 };
var adjustment = new CAPTURE_IMAGE_ADJUSTMENT();
int size = 0;
// setup_capture writes the frame's byte count into size through ref, so the frame buffer can only
// be allocated after this call.
setup_capture(capture, CAM_OPERATION_MODES.CAM_STANDARD_RES_FULL_SPEED, 30, ref window, 0, 0.01, 1, CAM_CAPTURE_TYPES.CAPTURE_IMMEDIATE, CAM_FORMAT_TYPES.CAM_RGB24, ref size, ref adjustment);
force_capture(capture);
var frame = new byte[size];
var info = new CAPTURE_FRAME_INFO();
copy_capture_buffer(capture, frame, ref info);
Console.WriteLine($"frame {info.frame_number}: {frame.Length} bytes, mean red {info.redHist.mean}");

free_capture(capture);
close_cam();

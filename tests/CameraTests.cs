// CameraController in a started single-player game: wheel zoom limits and the F11 modes.
using Xunit;
using Game.Utils;

public class CameraTests : GameTest
{
    public CameraTests() { Run("click Singleplayer", "wait 0.5"); }

    [Fact]
    public void ZoomingStaysBetweenMinAndMaxDistance()
    {
        var camera = CameraController.singleton;
        // Twenty wheel steps in and sixty out are taken to be enough to reach each limit, and each
        // assert checks the offset's length to three decimal places.
        for (int i = 0; i < 20; i++) Run("scroll 1");
        Assert.Equal(camera.minDist, camera.adjustment.magnitude, 3);
        for (int i = 0; i < 60; i++) Run("scroll -1");
        Assert.Equal(camera.maxDist, camera.adjustment.magnitude, 3);
    }

    [Fact]
    public void F11CyclesThroughTheFourCameraModes()
    {
        string printed = Run("tap F11", "tap F11", "tap F11", "tap F11");
        Assert.Contains("Camera is NonPanning and NonStatic\n"
            + "Camera is NonPanning and Static\n"
            + "Camera is Panning and Static\n"
            + "Camera is Panning and NonStatic\n", printed.Replace("\r", ""));
        // Four taps end on the fourth mode printed, so panning is in motion and the camera is not
        // static.
        Assert.True(CameraController.singleton.panInMotion);
        Assert.False(CameraController.singleton.cameraIsStatic);
    }
}

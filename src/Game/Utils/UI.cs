/*
 * Parameterless callbacks for weapon, camera and pause input, plus tray selection by index.
 */
namespace Game.Utils
{
    // ========================================================================
    public delegate void WeaponAction();
    public delegate void TrayItemSelect(int trayItemIndex);
    public delegate void CameraAction();
    public delegate void PauseAction();
}

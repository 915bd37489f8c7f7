namespace QUADATO.Harness.Input
{
    /// <summary>
    /// Handler of a joystick state change.
    /// </summary>
    public delegate void JoystickHandler(JoystickEventArgs e);
}

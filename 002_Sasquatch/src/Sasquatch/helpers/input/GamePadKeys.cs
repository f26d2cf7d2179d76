namespace Sasquatch.helpers.input
{
    /// <summary>
    /// The pad buttons that a keyboard key can stand in for (see Keymap).
    /// </summary>
    public enum GamePadKeys
    {
        A, B, X, Y, Start, Up, Down, Left, Right
    }
}

// Stand-in for the registration component that checks a key. It cannot be had here, so it
// refuses every key and the program stays in demo mode.
public static class Registration
{
    public static bool Check(byte[] data, string key)
    {
        return false;
    }
}

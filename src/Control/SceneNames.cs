namespace Control
{
    /// <summary>
    /// Names of the scenes that are loaded by name.
    /// </summary>
    public static class SceneNames
    {
        public const string Reaching = "Reaching";
        public const string Tremor = "Tremor";
    }
}

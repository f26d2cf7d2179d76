namespace Sasquatch.helpers
{
    /// <summary>
    /// The progress and options that SaveGameStorage writes as XML: stage records per mode,
    /// the highest unlocked stage per mode, the points per mode and level, the Visual Fx preset
    /// and the music and sound switches.
    /// </summary>
    public class SaveGame
    {
        public int[][] STAGERECORD;
        public int[] STunlocked;
        public int[][] STmodepoints;
        public int bloomSettingsIndex;
        public bool MUSICSTATE;
        public bool SOUNDSTATE;
    }
}

// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Audio): XACT engine, banks and cues that keep their state; no sound is produced.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored }

    static class AudioFile
    {
        // XACT paths are relative to the executable's folder; backslashes are separators.
        internal static void Require(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/'));
            if (!File.Exists(full)) throw new FileNotFoundException("Could not find file " + path, full);
        }
        internal static void Played(string name)
        {
            Console.Out.Write("sound: " + name + "\n");
            Console.Out.Flush();
        }
    }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile) { AudioFile.Require(settingsFile); }
        public void Update() { }
        public AudioCategory GetCategory(string name) { return new AudioCategory(); }
    }

    public struct AudioCategory
    {
        /// <summary>
        /// This stub ignores the volume; in XNA it scales every sound in the category.
        /// </summary>
        public void SetVolume(float volume) { }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioFile.Require(nonStreamingWaveBankFilename); }
    }

    public class SoundBank
    {
        /// <summary>Test hook: every cue created in this process, in creation order.</summary>
        public static readonly List<Cue> AllCues = new List<Cue>();

        public SoundBank(AudioEngine audioEngine, string filename) { AudioFile.Require(filename); }

        public Cue GetCue(string name)
        {
            Cue c = new Cue(name);
            lock (AllCues) AllCues.Add(c);
            return c;
        }

        public void PlayCue(string name) { GetCue(name).Play(); }
    }

    public class Cue
    {
        bool playing, paused, stopped;
        internal Cue(string name) { Name = name; }
        public string Name { get; private set; }
        public bool IsPlaying { get { return playing; } }
        public bool IsPaused { get { return paused; } }
        public bool IsStopped { get { return stopped; } }
        public bool IsStopping { get { return false; } }
        /// <summary>
        /// IsPlaying stays true until Stop or Dispose; in XNA a finished cue stops by itself as
        /// AudioEngine.Update runs.
        /// </summary>
        public void Play() { playing = true; paused = stopped = false; AudioFile.Played(Name); }
        public void Pause() { if (playing) paused = true; }
        public void Resume() { paused = false; }
        public void Stop(AudioStopOptions options) { playing = paused = false; stopped = true; }
        public void Dispose() { Stop(AudioStopOptions.AsAuthored); }
    }

    public class SoundEffect
    {
        readonly string name;
        internal SoundEffect(string name) { this.name = name; }
        public bool Play() { AudioFile.Played(name); return true; }
    }
}

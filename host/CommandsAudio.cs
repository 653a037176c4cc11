/*
 * Prints one line for the music source and then for each sound source by index, skipping sources
 * without a clip, with clip name, volume and play state. The volume uses invariant culture so it
 * does not depend on locale.
 */
using System.Globalization;
using UnityEngine;

namespace Host
{
    public partial class Commands
    {
        // One line per source of MusicHandler that holds a clip: what it plays, how loud, its state.
        partial void ShowAudio()
        {
            MusicHandler handler = MusicHandler.currentHandler;
            // Without a current handler the command prints nothing.
            if (handler == null) return;
            ShowSource("music", handler.musicSource);
            // A null sfxSource array ends the loop at once. The index counts every source, so a
            // source without a clip leaves a gap in the numbers.
            for (int i = 0; handler.sfxSource != null && i < handler.sfxSource.Length; i++)
                ShowSource("sound " + i, handler.sfxSource[i]);
        }

        void ShowSource(string label, AudioSource source)
        {
            if (source == null || source.clip == null) return;
            string state = source.isPlaying ? "playing" : source.isPaused ? "paused" : "stopped";
            output.WriteLine("audio " + label + ": " + source.clip.name + " volume " + source.volume.ToString("0.###", CultureInfo.InvariantCulture)
                + " " + state + (source.mute ? " muted" : ""));
        }
    }
}

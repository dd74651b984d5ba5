/*
 * Plays a tone once with sound off and once with sound on, capturing the output in a temporary raw
 * file named by WAVEOUT_FILE.
 */
using PomodoroPro;

namespace PomodoroPro.Tests;

public class SoundTests
{
    [Fact]
    public void PlayWritesTheToneThroughWaveOutAndNothingWhenOff()
    {
        var path = Path.Combine(Path.GetTempPath(), $"tone-{Guid.NewGuid():N}.raw");
        Environment.SetEnvironmentVariable("WAVEOUT_FILE", path);
        try
        {
            SinePlayer.Play(false, 880, 180, 0.5);
            // Playback runs in the background, so the test waits before looking for the file.
            Thread.Sleep(600);
            Assert.False(File.Exists(path));

            SinePlayer.Play(true, 880, 180, 0.5);
            Thread.Sleep(1000);
            var bytes = File.ReadAllBytes(path);
            // The raw bytes are read as 32-bit floats, four bytes per sample.
            var samples = new float[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 4);
            // 180 ms at 44100 Hz is 7938 samples; doubled, this gives at least 15876 samples.
            Assert.True(samples.Length >= 44100 * 180 / 1000 * 2);
            // A peak just under 0.5 shows the requested volume scaling the samples.
            Assert.InRange(samples.Max(), 0.49f, 0.5f);
        }
        finally
        {
            Environment.SetEnvironmentVariable("WAVEOUT_FILE", null);
            File.Delete(path);
        }
    }
}

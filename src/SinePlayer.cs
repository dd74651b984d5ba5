/*
 * Plays short beeps as generated sine tones, using the frequency and duration pairs listed in
 * SoundDef. Play returns at once and passes the work to a thread-pool thread. That thread builds
 * an interleaved stereo float buffer, plays it through NAudio, and blocks until the tone should be
 * over before disposing the output. Failures are swallowed, so a missing audio device gives
 * silence rather than an error.
 */
using NAudio.Wave;

namespace PomodoroPro
{
    // ===================================================================
    // 音程定義 (周波数Hz, 持続ms)
    // ===================================================================
    public static class SoundDef
    {
        public static readonly (int freq, int dur) Start    = (880,  180);
        public static readonly (int freq, int dur) Pause    = (440,  250);
        public static readonly (int freq, int dur) Resume   = (660,  180);
        public static readonly (int freq, int dur) Reset    = (330,  250);
        public static readonly (int freq, int dur) FocusEnd = (1000, 700);
        public static readonly (int freq, int dur) BreakEnd = (700,  450);
    }

    // ===================================================================
    // NAudio によるサイン波再生 (バックグラウンドスレッドで非同期再生)
    // ===================================================================
    public static class SinePlayer
    {
        public static void Play(bool enabled, int freq, int durationMs, double volume = 0.65)
        {
            if (!enabled) return;
            // Each call gets its own output device, so tones requested close together can overlap.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { PlaySync(freq, durationMs, volume); }
                catch { }
            });
        }

        private static void PlaySync(int freq, int durationMs, double volume)
        {
            int sampleRate  = 44100;
            // This is the sample count per channel: 180 ms gives 44100 * 180 / 1000 = 7938.
            int sampleCount = (int)(sampleRate * durationMs / 1000.0);

            // 32bit IEEE float ステレオ (左右同一信号)
            var buf = new float[sampleCount * 2];
            // 7938 * 0.8 = 6350.4, so the fade covers samples 6350 through 7937.
            int fadeStart = (int)(sampleCount * 0.8);

            for (int i = 0; i < sampleCount; i++)
            {
                double t = (double)i / sampleRate;
                float val = (float)(Math.Sin(2 * Math.PI * freq * t) * volume);

                // 末尾20%を線形フェードアウト
                if (i >= fadeStart)
                {
                    // The ratio falls from 1.0 at fadeStart toward 0. At the last of 7938 samples
                    // it is 1 - 1587/1588, about 0.0006.
                    double ratio = 1.0 - (double)(i - fadeStart) / (sampleCount - fadeStart);
                    val *= (float)ratio;
                }

                buf[i * 2]     = val; // Left
                buf[i * 2 + 1] = val; // Right
            }

            var fmt    = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, 2);
            var stream = new RawSourceWaveStream(new MemoryStream(FloatToBytes(buf)), fmt);
            try
            {
                var output = new WaveOutEvent();
                try
                {
                    output.Init(stream);
                    output.Play();
                    // Playback on WaveOutEvent runs asynchronously, so waiting the tone's length
                    // plus 100 ms keeps the output alive. Disposing earlier would cut the tone
                    // short.
                    Thread.Sleep(durationMs + 100);
                }
                finally
                {
                    output?.Dispose();
                }
            }
            finally
            {
                stream?.Dispose();
            }
        }

        private static byte[] FloatToBytes(float[] floats)
        {
            var bytes = new byte[floats.Length * 4];
            // Copies the raw float memory, four bytes per sample, in the machine's native byte
            // order.
            Buffer.BlockCopy(floats, 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}

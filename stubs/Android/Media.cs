// Stand-in for Android.Media: the microphone reads 16-bit little-endian mono PCM from the file
// that Stubs.PhoneHost.MicFile names, paced at the sample rate as if recorded live (silence after
// the file ends, or when there is none); the headset jack follows PhoneHost.LamPluggedIn.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Stubs;

namespace Android.Media
{
    public enum AudioSource
    {
        Mic = 1,
    }

    public enum ChannelIn
    {
        Mono = 16,
    }

    public enum Encoding
    {
        Pcm16bit = 2,
    }

    public enum State
    {
        Uninitialized = 0,
        Initialized = 1,
    }

    public class AudioManager
    {
        public bool WiredHeadsetOn => PhoneHost.LamPluggedIn;
    }

    public class AudioRecord
    {
        readonly int sampleRate;
        readonly Stopwatch clock = new Stopwatch();
        Stream input;
        long samplesRead;

        /// <summary>Without the microphone permission the recorder does not initialize.</summary>
        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            sampleRate = sampleRateInHz;
            State = PhoneHost.MicrophoneGranted ? State.Initialized : State.Uninitialized;
        }

        public State State { get; private set; }

        public void StartRecording()
        {
            string file = PhoneHost.MicFile;
            input = file != null && File.Exists(file) ? File.OpenRead(file) : null;
            samplesRead = 0;
            clock.Restart();
        }

        /// <summary>Blocks until the samples asked for have been "heard", then returns them all.</summary>
        public int Read(short[] audioData, int offsetInShorts, int sizeInShorts)
        {
            samplesRead += sizeInShorts;
            long due = samplesRead * 1000 / sampleRate - clock.ElapsedMilliseconds;
            if (due > 0)
            {
                Thread.Sleep((int)due);
            }

            var bytes = new byte[sizeInShorts * 2];
            int got = 0;
            while (input != null && got < bytes.Length)
            {
                int n = input.Read(bytes, got, bytes.Length - got);
                if (n == 0)
                {
                    break;
                }

                got += n;
            }

            for (int i = 0; i < sizeInShorts; i++)
            {
                audioData[offsetInShorts + i] = (short)(bytes[2 * i] | (bytes[2 * i + 1] << 8));
            }

            return sizeInShorts;
        }

        public void Stop()
        {
            clock.Stop();
            input?.Dispose();
            input = null;
        }

        public void Release()
        {
            Stop();
        }
    }
}

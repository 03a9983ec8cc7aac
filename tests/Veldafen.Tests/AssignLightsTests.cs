using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Stubs;
using Veldafen.Droid.Services.LightAssignmentModule;
using Veldafen.Services.Data.Controller;
using Veldafen.ViewModels;
using Xunit;

namespace Veldafen.Tests
{
    /// <summary>Assign lights with the light-assignment module (LAM).</summary>
    public class AssignLightsTests
    {
        /// <summary>
        /// The fixture ID put into every synthesized word; the UI tests expect it as the key in
        /// AssignedLights.
        /// </summary>
        private const int Serial = 424242;
        /// <summary>
        /// Samples per word: 80 bits (16 preamble, 64 data) of 44 samples each, 3520 in all; the
        /// decoder test uses it to place each word's end.
        /// </summary>
        private const int WordLength = 80 * 44;

        /// <summary>
        /// The module's sound, made here apart from the app: Manchester bits of 44 samples (rise in
        /// the middle = 1), each word preamble 0xAAAA, sync 0x2DD4, serial, CRC-16/CCITT-FALSE of
        /// the serial; <paramref name="flip"/> spoils the given bits of each word's last 64.
        /// </summary>
        private static short[] Sound(int serial, int words, int silence, ulong flip = 0)
        {
            // Runs over the serial's four bytes, most significant first (shifts 24, 16, 8, 0),
            // with start value 0xFFFF, polynomial 0x1021 and no final XOR.
            ushort crc = 0xFFFF;
            for (int shift = 24; shift >= 0; shift -= 8)
            {
                crc ^= (ushort)(((serial >> shift) & 0xFF) << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }

            // Sync goes in bits 48-63, serial in 16-47 and CRC in 0-15. Casting through uint stops
            // a negative serial from sign-extending into the sync bits. The flip mask is applied
            // only here, so it never touches the preamble.
            ulong word = (((ulong)0x2DD4 << 48) | ((ulong)(uint)serial << 16) | crc) ^ flip;
            var samples = new List<short>(new short[silence]);
            for (int w = 0; w < words; w++)
            {
                for (int i = 79; i >= 0; i--)
                {
                    // Bits 79 down to 64 are the preamble: odd i gives 1, so they read 1010...
                    // (0xAAAA); bits 63 to 0 come from word, most significant first.
                    bool bit = i >= 64 ? i % 2 == 1 : ((word >> i) & 1) != 0;
                    // A 1 is low then high (a rise mid-bit) and a 0 is high then low, with 22
                    // samples per half.
                    samples.AddRange(Enumerable.Repeat((short)(bit ? -16000 : 16000), 22));
                    samples.AddRange(Enumerable.Repeat((short)(bit ? 16000 : -16000), 22));
                }
            }

            samples.AddRange(new short[silence]);
            return samples.ToArray();
        }

        /// <summary>Feeds the samples to a fresh decoder; the sample indexes where it reported an ID, with the ID.</summary>
        private static List<(int At, int Id)> Decode(IEnumerable<short> samples)
        {
            var decoder = new LamAudioToSerialNumberProcessor();
            var found = new List<(int, int)>();
            int at = 0;
            foreach (short sample in samples)
            {
                // The index recorded is the sample on which Decode returned true, and GetId is
                // read at that moment.
                if (decoder.Decode(sample))
                {
                    found.Add((at, decoder.GetId()));
                }

                at++;
            }

            return found;
        }

        /// <summary>Writes the module's sound (a second of silence, then words) for the phone's microphone.</summary>
        private static string MicFile(int words)
        {
            string file = Path.Combine(Path.GetTempPath(), "lam-" + Guid.NewGuid().ToString("N") + ".pcm");
            // Each sample becomes two bytes via BitConverter, in the machine's byte order, and the
            // 10 words follow the 44100 zero samples.
            File.WriteAllBytes(file, Sound(Serial, words, 44100).SelectMany(s => BitConverter.GetBytes(s)).ToArray());
            return file;
        }

        /// <summary>The app with a controller on 127.0.0.80 (found by discovery) and the LAM plugged in.</summary>
        private static AppHarness Start(string micFile)
        {
            // The controller keeps mDNS on so discovery can find it; the LAM and microphone file
            // are set only after the app has started.
            var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 }, AppHarness.Controller(80, "lxtwo-lam80"));
            PhoneHost.LamPluggedIn = true;
            PhoneHost.MicFile = micFile;
            return app;
        }

        /// <summary>Opens Assign Lights once discovery has found the controller, and picks group 2.</summary>
        private static void OpenAssignLights(AppHarness app)
        {
            var controllers = app.Resolve<IControllerCommAndData>();
            // Polls at most 150 times, 200 ms apart (about 30 s); if discovery never lists the
            // controller, the loop just ends and the tap still goes ahead.
            for (int i = 0; i < 150 && !controllers.ControllersFound.Any(c => c.IpAddress == "127.0.0.80"); i++)
            {
                Thread.Sleep(200);
            }

            string shown = app.Run("tap Assign Lights");
            // Waits one second at a time, at most 30 times, while the page shows (busy), before
            // the group is picked.
            for (int i = 0; i < 30 && shown.Contains("(busy)"); i++)
            {
                shown = app.Run("wait 1");
            }

            app.Run("pick Select Group 2: Patio");
        }

        [Fact]
        public void PressAndHoldAssignsTheHeardFixtureToThePickedGroupAndLeavingStopsTheFlashing()
        {
            using var app = Start(MicFile(10));
            OpenAssignLights(app);
            Assert.True(app.Controllers[0].Flashing);

            app.Run("press Hold to Assign\nrelease Hold to Assign");
            Assert.Equal(2, app.Controllers[0].AssignedLights[Serial]);

            app.Run("back");
            Assert.False(app.Controllers[0].Flashing);
        }

        [Fact]
        public void ReleasingBeforeAWordCancelsAndTheNextPressListensAfresh()
        {
            using var app = Start(MicFile(10));
            OpenAssignLights(app);

            // Released within the second of silence: the word that follows is never heard.
            app.Screen.Execute("press Hold to Assign");
            // Execute, unlike Run, does not wait for the app to settle, so the release follows the
            // press at once.
            app.Screen.Execute("release Hold to Assign");
            app.Run("wait 2");
            Assert.Empty(app.Controllers[0].AssignedLights);

            app.Run("press Hold to Assign\nrelease Hold to Assign");
            Assert.Equal(2, app.Controllers[0].AssignedLights[Serial]);
        }

        [Theory]
        [InlineData(false, false, true, "LAM Required", "OK")]
        [InlineData(false, true, false, "Microphone Permission", "Maybe Later")]
        [InlineData(true, false, true, "LAM Required", "OK")]
        [InlineData(true, true, false, "Microphone Permission", "Maybe Later")]
        public void WithoutTheLamOrTheMicrophoneTheAppSaysSoAndStays(bool newDashboard, bool lam, bool microphone, string alert, string answer)
        {
            // No controllers are started here. NewDashboard decides whether Assign Lights must
            // first be reached through the hamburger menu.
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104, ["NewDashboard"] = newDashboard });
            PhoneHost.LamPluggedIn = lam;
            PhoneHost.MicrophoneGranted = microphone;

            Assert.Contains("-- alert: " + alert + " --", app.Run((newDashboard ? "tap hamburger_icon\n" : "") + "tap Assign Lights"));
            // After the alert is answered, the group picker must not appear.
            Assert.DoesNotContain("Select a group", app.Run("tap " + answer));
        }

        [Fact]
        public void AMicrophoneThatWillNotRecordIsReported()
        {
            using var app = AppHarness.Start(new Dictionary<string, object> { ["last_seen_whats_new_key"] = 104 });
            PhoneHost.MicrophoneGranted = false;
            var viewModel = app.Resolve<AssignLightsPageViewModel>();

            // Running the command directly, instead of tapping Assign Lights as the theory above
            // does, yields Cannot Assign Light rather than Microphone Permission.
            MainThread.Invoke(() => viewModel.GetFixtureSerialNumberCommand.Execute());
            Assert.Contains("-- alert: Cannot Assign Light --", app.Run("show"));
        }

        [Fact]
        public void DecoderGivesTheSerialOnceAWordAtTheWordsEnd()
        {
            var found = Decode(Sound(Serial, 3, 4410));

            Assert.Equal(3, found.Count);
            for (int w = 0; w < 3; w++)
            {
                Assert.Equal(Serial, found[w].Id);
                // Each ID is reported within its word's last bit: for w = 0 that is samples 7886
                // to 7930 (4410 + 3520 - 44 up to 4410 + 3520).
                Assert.InRange(found[w].At, 4410 + (w + 1) * WordLength - 44, 4410 + (w + 1) * WordLength);
            }
        }

        [Theory]
        [InlineData(7)]
        [InlineData(1000)]
        [InlineData(1771)]
        [InlineData(3500)]
        public void DecoderStartingMidWordFindsTheNextWholeWord(int start)
        {
            // There is no leading silence, so skipping cuts into the first word. For example, 3500
            // lies inside its last bit (samples 3476-3519), so only the later words are whole,
            // hence at least two.
            var found = Decode(Sound(Serial, 3, 0).Skip(start));

            Assert.True(found.Count >= 2);
            Assert.All(found, f => Assert.Equal(Serial, f.Id));
        }

        [Fact]
        public void DecoderGivesNoIdFromNoiseOrASpoiltWord()
        {
            // The fixed seed gives the same noise on every run.
            var random = new Random(12);
            var noise = Enumerable.Range(0, 441000).Select(i => (short)random.Next(-16000, 16000));
            // Level changes one or two half-bits apart: the module's timing with random bits.
            var randomBits = Enumerable.Range(0, 20000).SelectMany(i => Enumerable.Repeat((short)(i % 2 == 0 ? 16000 : -16000), random.Next(1, 3) * 22));

            Assert.Empty(Decode(noise));
            Assert.Empty(Decode(randomBits));
            // Bit 20 lies in the serial field, so the CRC no longer matches and none of the three
            // words may yield an ID.
            Assert.Empty(Decode(Sound(Serial, 3, 4410, flip: 1UL << 20)));
        }
    }
}

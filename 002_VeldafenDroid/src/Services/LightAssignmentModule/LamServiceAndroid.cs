/*
 * Reads a fixture serial number from a LAM through the microphone. GetFixtureSerialNumber runs a
 * blocking record-and-decode loop on a thread-pool task and feeds each 16-bit sample to a
 * LamAudioToSerialNumberProcessor. The loop stops when the processor reports an id or when
 * CancelListeningForFixtureSerialNumber sets the shared flag, and the recorder is then stopped and
 * released.
 */
using System;
using System.Threading.Tasks;
using Android.Media;
using Veldafen.Services.LightAssignmentModule;
using Android.App;
using Android.Content;
using Android.OS;

namespace Veldafen.Droid.Services.LightAssignmentModule
{
	public class LamServiceAndroid : ILAMService
	{
		/// <summary>
		/// Cleared at the start of each GetFixtureSerialNumber call, so a cancel made before a call
		/// does not carry over.
		/// </summary>
		private bool shouldCancel;

		public void CancelListeningForFixtureSerialNumber()
		{
			shouldCancel = true;
		}

		public async Task<string> GetFixtureSerialNumber()
		{
			shouldCancel = false;
			string fixtureSerialNumber = string.Empty;

			await Task.Run(() =>
			{
				fixtureSerialNumber = DecodeLamData();
			});

			return fixtureSerialNumber;
		}

		public void PauseRecordingAndVibrateDevice()
		{
			var vibrator = (Vibrator)Application.Context.GetSystemService(Context.VibratorService);
			vibrator.Vibrate(500);
		}

		private string DecodeLamData()
		{
			int len = 8192;
			// Native buffer of 32 × 8192 = 262,144 bytes, larger than the 16,384 bytes that one
			// 8192-sample read takes.
			int bufferSize = 32 * len;

			short[] data = new short[len];
			var sampleRate = 44100;
			var recordChannel = ChannelIn.Mono;

			var lamProcessor = new LamAudioToSerialNumberProcessor();

			var lamModuleRecorder = new AudioRecord(AudioSource.Mic, sampleRate,
				recordChannel, Android.Media.Encoding.Pcm16bit, bufferSize);

			if (lamModuleRecorder.State == State.Initialized)
			{
				lamModuleRecorder.StartRecording();
			}
			else
			{
				throw new Exception("Unable to initilize lamModuleRecorder");
			}

			bool idFound = false;
			int sn = 0;
			while (!shouldCancel && !idFound)
			{
				int samplesAquired = lamModuleRecorder.Read(data, 0, len);

				for (int i = 0; i < samplesAquired; i++)
				{
					if (lamProcessor.Decode(data[i]))
					{
						sn = lamProcessor.GetId();
						idFound = true;
						break;
					}
				}
			}

			StopAndReleaseAudioRecorder(lamModuleRecorder);

			// Zero means nothing was decoded, so a cancelled run, or a decoded id of 0, yields an
			// empty string.
			return sn == 0 ? string.Empty : sn.ToString();
		}

		private void StopAndReleaseAudioRecorder(AudioRecord lamModuleRecorder)
		{
			if (lamModuleRecorder == null)
			{
				return;
			}

			lamModuleRecorder.Stop();
			lamModuleRecorder.Release();
		}
	}
}

using System;

namespace Veldafen.Droid.Services.LightAssignmentModule
{
	/// <summary>
	/// Turns the light-assignment module's sound, fed one microphone sample at a time
	/// (44.1 kHz mono 16-bit PCM), into a fixture serial number.
	/// </summary>
	/// <remarks>
	/// Nothing in the app fixes how the module encodes a serial number; this encoding is the
	/// project's own choice. Bits are Manchester-coded, 44 samples each (about 1002 bit/s): two
	/// half-bits of opposite level, a rise in the middle meaning 1 and a fall meaning 0.
	/// A word is 80 bits, most significant first: preamble 0xAAAA, sync 0x2DD4, the serial number
	/// (32 bits), then the CRC-16/CCITT-FALSE of the serial's four bytes (big-endian). The module
	/// repeats the word back to back while its button is held. The decoder times the level changes
	/// (one or two half-bits apart), so it keeps its own clock and, from any starting sample,
	/// finds the next whole word; the sync word and the CRC keep noise from giving an ID.
	/// </remarks>
	public class LamAudioToSerialNumberProcessor
	{
		private const int HalfBit = 22;
		private const ushort Sync = 0x2DD4;

		private double offset;
		private double smoothed;
		private double envelope;
		private bool high;
		private int sinceChange;
		private bool synced;
		private bool atBitEdge;
		private ulong bits;
		private int id;

		/// <summary>
		/// Takes the next sample; true when a whole valid ID has just been decoded.
		/// </summary>
		public bool Decode(short sample)
		{
			// DC offset out, hiss smoothed, and the signal's mean level followed.
			offset += (sample - offset) / 1024;
			smoothed += (sample - offset - smoothed) / 4;
			envelope += (Math.Abs(smoothed) - envelope) / 256;

			if (sinceChange < 1000)
			{
				sinceChange++;
			}

			// The level flips only past half the envelope, so noise around zero doesn't flip it.
			double threshold = envelope / 2;
			if (high ? smoothed > -threshold : smoothed < threshold)
			{
				return false;
			}

			high = !high;
			int interval = sinceChange;
			sinceChange = 0;

			if (interval < HalfBit / 2 || interval > HalfBit * 5 / 2)
			{
				// Neither one nor two half-bits: not the module's sound.
				synced = false;
				return false;
			}

			if (interval > HalfBit * 3 / 2)
			{
				// Two half-bits since the last change: this one is in the middle of a bit.
				synced = true;
				atBitEdge = false;
			}
			else if (!synced)
			{
				return false;
			}
			else
			{
				// One half-bit: changes alternate between a bit's edge and its middle.
				atBitEdge = !atBitEdge;
				if (atBitEdge)
				{
					return false;
				}
			}

			return TakeBit(high);
		}

		/// <summary>
		/// The ID last decoded; 0 before any.
		/// </summary>
		public int GetId()
		{
			return id;
		}

		private bool TakeBit(bool bit)
		{
			bits = (bits << 1) | (bit ? 1UL : 0UL);

			// The last 64 bits are sync, serial and CRC when a word has just ended.
			int serial = (int)(uint)(bits >> 16);
			if ((ushort)(bits >> 48) != Sync || serial <= 0 || Crc16(serial) != (ushort)bits)
			{
				return false;
			}

			id = serial;
			return true;
		}

		/// <summary>
		/// CRC-16/CCITT-FALSE (polynomial 0x1021, start 0xFFFF) of the serial's four bytes, big-endian.
		/// </summary>
		private static ushort Crc16(int serial)
		{
			ushort crc = 0xFFFF;
			for (int shift = 24; shift >= 0; shift -= 8)
			{
				crc ^= (ushort)(((serial >> shift) & 0xFF) << 8);
				for (int i = 0; i < 8; i++)
				{
					crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
				}
			}

			return crc;
		}
	}
}

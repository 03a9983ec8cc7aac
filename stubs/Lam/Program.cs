// Stand-in for the light-assignment module: while its button is held it plays a fixture's
// serial number into the phone's microphone. This writes that sound to a file (raw 16-bit
// little-endian mono PCM at 44.1 kHz, a second of silence before and after) for the phone's
// --mic setting. The encoding is the project's own, the one LamAudioToSerialNumberProcessor (002)
// decodes; the module is a separate device, so it has its own small encoder:
// Manchester bits of 44 samples (rise in the middle = 1, fall = 0), each word 80 bits, most
// significant first: preamble 0xAAAA, sync 0x2DD4, serial (32 bits), CRC-16/CCITT-FALSE of the
// serial's four bytes (big-endian); the word repeats back to back.
// Usage: Lam <serial> <out.pcm> [--repeat N]
using System;
using System.IO;

namespace Stubs.Lam
{
    public static class Program
    {
        private const int SampleRate = 44100;
        private const int HalfBit = 22;
        private const short Level = 16000;

        public static int Main(string[] args)
        {
            int repeat = 10;
            if ((args.Length != 2 && args.Length != 4) || !int.TryParse(args[0], out int serial) || serial <= 0
                || (args.Length == 4 && (args[2] != "--repeat" || !int.TryParse(args[3], out repeat) || repeat < 1)))
            {
                Console.Error.WriteLine("usage: Lam <serial> <out.pcm> [--repeat N]   (serial: a positive number)");
                return 1;
            }

            ulong word = ((ulong)0x2DD4 << 48) | ((ulong)(uint)serial << 16) | Crc16(serial);
            using (var writer = new BinaryWriter(File.Create(args[1])))
            {
                Write(writer, 0, SampleRate);
                for (int r = 0; r < repeat; r++)
                {
                    // The preamble's first 16 bits stand above the 64 bits held in word.
                    for (int i = 79; i >= 0; i--)
                    {
                        bool bit = i >= 64 ? (i % 2) == 1 : ((word >> i) & 1) != 0;
                        Write(writer, bit ? -Level : Level, HalfBit);
                        Write(writer, bit ? Level : -Level, HalfBit);
                    }
                }

                Write(writer, 0, SampleRate);
            }

            Console.WriteLine($"Lam: serial {serial}, {repeat} words, written to {args[1]}");
            return 0;
        }

        private static void Write(BinaryWriter writer, int level, int count)
        {
            for (int i = 0; i < count; i++)
            {
                writer.Write((short)level);
            }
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

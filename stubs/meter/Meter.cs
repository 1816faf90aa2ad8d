// Plain stand-in for the handheld vibration meter (a device, not rebuilt): it answers the
// program's serial protocol frame by frame on a virtual serial line, computing every reply from
// a plain text data file (format in the README and in sample.txt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace MeterStandIn
{
    /// <summary>
    /// One measuring point: its 28-byte records and its wave frames (a header block, then the
    /// samples).
    /// </summary>
    public class MeterPoint
    {
        public byte Number { get; set; }

        public List<byte[]> Records { get; } = new List<byte[]>();

        public List<byte[]> WaveFrames { get; set; } = new List<byte[]>();
    }

    /// <summary>
    /// The meter's encodings of records, times and waves, as the program decodes them.
    /// </summary>
    public static class Encoding
    {
        public const int SamplesPerWave = 2048;
        public const int SamplesPerFrame = 100;

        /// <summary>
        /// A float as the meter sends it: its little-endian bytes L0 L1 L2 L3 go out as L2 L3 L0 L1.
        /// </summary>
        public static byte[] Float(float value)
        {
            byte[] b = BitConverter.GetBytes(value);
            return new[] { b[2], b[3], b[0], b[1] };
        }

        /// <summary>
        /// Ones digits in the nibbles of bytes 12 to 14; tens packed in byte 15 (seconds 7-5,
        /// minutes 4-2, hours 1-0) and byte 16 (days 7-6, month 5, year 4-1).
        /// </summary>
        public static void Time(DateTime t, byte[] record)
        {
            int y = t.Year - 2000;
            record[12] = (byte)((t.Second % 10) << 4 | t.Minute % 10);
            record[13] = (byte)((t.Hour % 10) << 4 | t.Day % 10);
            record[14] = (byte)((t.Month % 10) << 4 | y % 10);
            record[15] = (byte)((t.Second / 10) << 5 | (t.Minute / 10) << 2 | t.Hour / 10);
            record[16] = (byte)((t.Day / 10) << 6 | (t.Month / 10) << 5 | (y / 10) << 1);
        }

        /// <summary>
        /// A 28-byte record: acceleration, velocity, displacement, time, flags (main parameter,
        /// band and alarm state in byte 19), alarm 1 and alarm 2.
        /// </summary>
        public static byte[] Record(float acc, float vel, float disp, float alarm1, float alarm2, int para, int band, int state, DateTime time)
        {
            var record = new byte[28];
            Float(acc).CopyTo(record, 0);
            Float(vel).CopyTo(record, 4);
            Float(disp).CopyTo(record, 8);
            Time(time, record);
            record[19] = (byte)(para << 6 | band << 4 | state << 2);
            Float(alarm1).CopyTo(record, 20);
            Float(alarm2).CopyTo(record, 24);
            return record;
        }

        /// <summary>
        /// The wave as the meter sends it: a 16-byte header block (unit code at byte 13, rate
        /// code at byte 14), then frames of signed 16-bit little-endian samples. A sample is the
        /// sum of the sines scaled by 9.8, as the program divides it by 9.8.
        /// </summary>
        public static List<byte[]> Wave(int unitCode, int rateCode, IList<(double Frequency, double Amplitude)> sines)
        {
            double rate = rateCode == 0 ? 500 : rateCode == 1 ? 1250 : rateCode == 2 ? 2500 : 25000;
            var header = new byte[16];
            header[13] = (byte)unitCode;
            header[14] = (byte)rateCode;
            var frames = new List<byte[]> { header };
            var samples = new List<byte>();
            for (int i = 0; i < SamplesPerWave; i++)
            {
                double value = sines.Sum(s => s.Amplitude * Math.Sin(2 * Math.PI * s.Frequency * i / rate));
                short raw = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(value * 9.8)));
                samples.Add((byte)(raw & 0xFF));
                samples.Add((byte)((raw >> 8) & 0xFF));
            }

            for (int i = 0; i < samples.Count; i += SamplesPerFrame * 2)
            {
                frames.Add(samples.Skip(i).Take(SamplesPerFrame * 2).ToArray());
            }

            return frames;
        }
    }

    /// <summary>
    /// The meter: reads its points from the data file's text and answers request frames.
    /// </summary>
    public class Meter
    {
        private const byte HEAD = 0xF2, ADDR = 0x93, TAIL = 0xF3;
        private const int RecordsPerFrame = 8;

        public List<MeterPoint> Points { get; } = new List<MeterPoint>();

        /// <summary>
        /// Lines: "point N", then for it "wave UNIT RATE FREQ:AMP ..." and any number of
        /// "record ACC VEL DISP ALARM1 ALARM2 MAIN BAND STATE yyyy-MM-dd HH:mm:ss"; '#' starts a
        /// comment.
        /// </summary>
        public static Meter Parse(string text)
        {
            var meter = new Meter();
            var inv = CultureInfo.InvariantCulture;
            foreach (string rawLine in text.Split('\n'))
            {
                string[] f = rawLine.Split('#')[0].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0)
                {
                    continue;
                }

                switch (f[0])
                {
                    case "point":
                        meter.Points.Add(new MeterPoint { Number = byte.Parse(f[1], inv) });
                        break;
                    case "wave":
                        var sines = f.Skip(3).Select(s => s.Split(':')).Select(p => (double.Parse(p[0], inv), double.Parse(p[1], inv))).ToList();
                        meter.Points.Last().WaveFrames = Encoding.Wave(int.Parse(f[1], inv), int.Parse(f[2], inv), sines);
                        break;
                    case "record":
                        float[] v = f.Skip(1).Take(5).Select(s => float.Parse(s, inv)).ToArray();
                        int[] codes = f.Skip(6).Take(3).Select(s => int.Parse(s, inv)).ToArray();
                        DateTime time = DateTime.ParseExact(f[9] + " " + f[10], "yyyy-MM-dd HH:mm:ss", inv);
                        meter.Points.Last().Records.Add(Encoding.Record(v[0], v[1], v[2], v[3], v[4], codes[0], codes[1], codes[2], time));
                        break;
                    default:
                        throw new FormatException("Unknown line: " + rawLine);
                }
            }

            return meter;
        }

        /// <summary>
        /// Builds a reply frame: HEAD, ADDR, command, data, 16-bit sum of ADDR, command and data
        /// (low byte first), TAIL.
        /// </summary>
        private static byte[] Frame(byte cmd, IEnumerable<byte> data)
        {
            var frame = new List<byte> { HEAD, ADDR, cmd };
            frame.AddRange(data);
            int sum = frame.Skip(1).Sum(b => b);
            frame.Add((byte)(sum & 0xFF));
            frame.Add((byte)((sum >> 8) & 0xFF));
            frame.Add(TAIL);
            return frame.ToArray();
        }

        /// <summary>
        /// The reply to one request's command and data, or null where the meter has none.
        /// </summary>
        public byte[] Answer(byte cmd, byte[] data)
        {
            MeterPoint point = data.Length > 0 ? Points.FirstOrDefault(p => p.Number == data[0]) : null;
            switch (cmd)
            {
                case 0x01:
                    return Frame(0x02, data);
                case 0x05:
                    return Frame(0x06, new[] { (byte)Points.Count }.Concat(Points.Select(p => p.Number)));
                case 0x07:
                    if (point == null)
                    {
                        return null;
                    }

                    int valueFrames = (point.Records.Count + RecordsPerFrame - 1) / RecordsPerFrame;
                    return Frame(0x08, new[] { point.Number, (byte)valueFrames, (byte)point.WaveFrames.Count });
                case 0x09:
                    var records = point?.Records.Skip((data[1] - 1) * RecordsPerFrame).Take(RecordsPerFrame).SelectMany(r => r).ToArray();
                    return records == null || records.Length == 0 ? null : Frame(0x0A, new[] { data[0], data[1], (byte)records.Length }.Concat(records));
                case 0x0B:
                    if (point == null || data[1] < 1 || data[1] > point.WaveFrames.Count)
                    {
                        return null;
                    }

                    byte[] payload = point.WaveFrames[data[1] - 1];
                    return Frame(0x0C, new[] { data[0], data[1], (byte)payload.Length }.Concat(payload));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads request frames from the line for as long as it is open and writes each reply.
        /// Requests carry 2 data bytes (connect, value, wave), 1 (point info) or none (point
        /// list); frames with a wrong sum or tail are dropped.
        /// </summary>
        public void Serve(VirtualLine line)
        {
            var buffer = new List<byte>();
            var chunk = new byte[256];
            int n;
            while ((n = line.Read(chunk)) > 0)
            {
                buffer.AddRange(chunk.Take(n));
                while (true)
                {
                    int start = Enumerable.Range(0, Math.Max(0, buffer.Count - 1)).FirstOrDefault(i => buffer[i] == HEAD && buffer[i + 1] == ADDR);
                    if (buffer.Count < 3 || buffer[start] != HEAD || buffer[start + 1] != ADDR)
                    {
                        break;
                    }

                    byte cmd = buffer[start + 2];
                    int dataLength = cmd == 0x05 || cmd == 0x03 ? 0 : cmd == 0x07 ? 1 : 2;
                    if (buffer.Count < start + 6 + dataLength)
                    {
                        break;
                    }

                    byte[] frame = buffer.Skip(start).Take(6 + dataLength).ToArray();
                    buffer.RemoveRange(0, start + 6 + dataLength);
                    byte[] data = frame.Skip(3).Take(dataLength).ToArray();
                    int sum = frame.Skip(1).Take(2 + dataLength).Sum(b => b);
                    if (frame[frame.Length - 1] != TAIL || frame[3 + dataLength] != (sum & 0xFF) || frame[4 + dataLength] != ((sum >> 8) & 0xFF))
                    {
                        continue;
                    }

                    byte[] reply = Answer(cmd, data);
                    if (reply != null)
                    {
                        line.Write(reply);
                    }
                }
            }
        }

        /// <summary>
        /// Starts answering on a new virtual serial line in the background and returns the line.
        /// </summary>
        public VirtualLine Start(string linkName = null)
        {
            var line = VirtualLine.Open(linkName);
            new Thread(() => Serve(line)) { IsBackground = true }.Start();
            return line;
        }

        /// <summary>
        /// MeterStandIn.exe DATAFILE [LINK]: serves the data file's points on a virtual serial
        /// line, linked under LINK (e.g. /dev/ttyUSB0) where one is given, until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: MeterStandIn.exe DATAFILE [LINK]");
                Environment.Exit(2);
            }

            var meter = Parse(File.ReadAllText(args[0]));
            var line = VirtualLine.Open(args.Length > 1 ? args[1] : null);
            Console.WriteLine($"Meter stand-in: {meter.Points.Count} points on {line.PortName}");
            meter.Serve(line);
        }
    }
}

// Part of the meter stand-in: a virtual serial line, i.e. a pseudo-terminal pair in raw mode.
// The meter keeps the master end; the program opens the other end as its serial port.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MeterStandIn
{
    /// <summary>
    /// A pseudo-terminal pair; PortName is the program's end (the link, where one was made).
    /// </summary>
    public class VirtualLine : IDisposable
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);

        [DllImport("libc")]
        private static extern IntPtr ttyname(int fd);

        [DllImport("libc")]
        private static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);

        [DllImport("libc")]
        private static extern int tcsetattr(int fd, int actions, byte[] termios);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc")]
        private static extern int close(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);

        private int master, slave;
        private string link;

        public string PortName { get; private set; }

        /// <summary>
        /// Opens a raw pseudo-terminal pair and, where a link name is given, links the program's
        /// end under it (replacing an old link).
        /// </summary>
        public static VirtualLine Open(string linkName)
        {
            var line = new VirtualLine();
            if (openpty(out line.master, out line.slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
            {
                throw new IOException("openpty failed: " + Marshal.GetLastWin32Error());
            }

            // The meter keeps the program's end open too, so the line stays up between the
            // program's opens and closes.
            var termios = new byte[256];
            tcgetattr(line.slave, termios);
            cfmakeraw(termios);
            tcsetattr(line.slave, 0, termios);
            line.PortName = Marshal.PtrToStringAnsi(ttyname(line.slave));
            if (linkName != null)
            {
                File.Delete(linkName);
                if (symlink(line.PortName, linkName) != 0)
                {
                    throw new IOException($"Cannot link {linkName}: error {Marshal.GetLastWin32Error()}");
                }

                line.link = linkName;
                line.PortName = linkName;
            }

            return line;
        }

        /// <summary>
        /// Waits for bytes from the program; 0 once the line is closed.
        /// </summary>
        public int Read(byte[] buffer)
        {
            return Math.Max(0, (int)read(master, buffer, (IntPtr)buffer.Length));
        }

        public void Write(byte[] data)
        {
            write(master, data, (IntPtr)data.Length);
        }

        public void Dispose()
        {
            if (link != null)
            {
                File.Delete(link);
            }

            close(slave);
            close(master);
        }
    }
}

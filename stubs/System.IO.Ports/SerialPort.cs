// Stand-in for System.IO.Ports.SerialPort of the .NET Framework (System.dll), compiled into the
// projects that use it when they are built off Windows. Mono's own SerialPort can't serve them:
// it never raises DataReceived (nothing in Mono's System.dll calls SerialPort.OnDataReceived), and
// Open fails on a pseudo terminal ("Inappropriate ioctl for device" from SetSignal(Rts)).
// This one opens the device (a real tty or a socat pty) through libc and raises DataReceived from a
// reader thread; only the members the project calls, at the framework's defaults (9600 8N1, ASCII).
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
  public class SerialDataReceivedEventArgs : EventArgs
  {
  }

  public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

  public class SerialPort
  {
    [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
    [DllImport("libc")] static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
    [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
    [DllImport("libc")] static extern int poll(PollFd[] fds, uint nfds, int timeout);
    [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] static extern int tcsetattr(int fd, int actions, byte[] termios);
    [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
    [DllImport("libc")] static extern int cfsetspeed(byte[] termios, uint speed);

    [StructLayout(LayoutKind.Sequential)]
    struct PollFd { public int fd; public short events; public short revents; }

    const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, EAGAIN = 11;
    const short POLLIN = 1;
    const uint B9600 = 13;

    int fd = -1;
    Thread reader;
    readonly Queue<byte> received = new Queue<byte>();

    public event SerialDataReceivedEventHandler DataReceived;

    public string PortName { get; set; } = "COM1";

    public bool IsOpen
    {
      get { return fd >= 0; }
    }

    public int BytesToRead
    {
      get { lock (received) return received.Count; }
    }

    // The serial devices of this machine, chosen as Mono's SerialPort.GetPortNames does on Linux.
    public static string[] GetPortNames()
    {
      List<string> ret = new List<string>();
      foreach (string dev in Directory.GetFiles("/dev/", "tty*"))
        if (dev.StartsWith("/dev/ttyS") || dev.StartsWith("/dev/ttyUSB") || dev.StartsWith("/dev/ttyACM"))
          ret.Add(dev);
      return ret.ToArray();
    }

    public void Open()
    {
      if (IsOpen)
        throw new InvalidOperationException("Port is already open");
      int f = open(PortName, O_RDWR | O_NOCTTY | O_NONBLOCK);
      if (f < 0)
        throw new IOException(PortName + ": error " + Marshal.GetLastWin32Error());
      byte[] termios = new byte[256];
      if (tcgetattr(f, termios) != 0)
      {
        close(f);
        throw new IOException(PortName + " is not a serial line");
      }
      cfmakeraw(termios);
      cfsetspeed(termios, B9600);
      tcsetattr(f, 0, termios);
      fd = f;
      reader = new Thread(Read) { IsBackground = true };
      reader.Start(f);
    }

    public void Close()
    {
      int f = fd;
      if (f < 0)
        return;
      fd = -1;
      if (reader != Thread.CurrentThread)
        reader.Join();
      close(f);
      lock (received) received.Clear();
    }

    public void Write(string text)
    {
      if (!IsOpen)
        throw new InvalidOperationException("Port is closed");
      byte[] bytes = Encoding.ASCII.GetBytes(text);
      for (int done = 0; done < bytes.Length;)
      {
        byte[] rest = new byte[bytes.Length - done];
        Array.Copy(bytes, done, rest, 0, rest.Length);
        long n = (long)write(fd, rest, (IntPtr)rest.Length);
        if (n > 0)
          done += (int)n;
        else if (Marshal.GetLastWin32Error() == EAGAIN)
          Thread.Sleep(1);
        else
          throw new IOException(PortName + ": write error " + Marshal.GetLastWin32Error());
      }
    }

    public int ReadByte()
    {
      lock (received)
      {
        while (received.Count == 0)
          Monitor.Wait(received);
        return received.Dequeue();
      }
    }

    void Read(object f)
    {
      PollFd[] fds = { new PollFd { fd = (int)f, events = POLLIN } };
      byte[] buf = new byte[4096];
      while (fd == (int)f)
      {
        fds[0].revents = 0;
        if (poll(fds, 1, 100) <= 0)
          continue;
        long n = (fds[0].revents & POLLIN) != 0 ? (long)read((int)f, buf, (IntPtr)buf.Length) : 0;
        if (n <= 0)
        { // hung up or nothing: don't spin
          Thread.Sleep(100);
          continue;
        }
        lock (received)
        {
          for (int i = 0; i < n; i++)
            received.Enqueue(buf[i]);
          Monitor.PulseAll(received);
        }
        DataReceived?.Invoke(this, new SerialDataReceivedEventArgs());
      }
    }
  }
}

// Stand-in for the stepper drive of the rotary table (a device): it answers, on its standard
// input and output, the serial commands that 017 RotaryMoons.cs sends, lines ended by '\r'.
// Put it at the end of a serial line with socat (see README):
//   socat PTY,link=/dev/ttyUSB7,raw,echo=0 EXEC:"mono stubs/RotaryDrive/bin/Debug/RotaryDrive.exe"
// MV: model ("049A"); VE<rev/s>: speed; AC/DE: accepted (it reaches its speed at once);
// FL<steps>: relative move; STD: stop; RS: status, "RS=R" when ready, "RS=M" while moving;
// ID: the distance done by the last move. Other commands get no answer.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace RotaryDrive
{
  class Program
  {
    const int stepsPerRev = 20000;
    static double speed = 1;        // rev/s
    static long target;             // steps of the last move, signed
    static double moveSpeed;        // steps/s of the last move
    static long stoppedAt;          // its distance once stopped
    static bool moving;
    static readonly Stopwatch clock = new Stopwatch();

    static long Done()
    {
      if (!moving)
        return stoppedAt;
      long d = (long)(clock.Elapsed.TotalSeconds * moveSpeed);
      if (d >= Math.Abs(target))
      {
        moving = false;
        stoppedAt = target;
      }
      else
        stoppedAt = Math.Sign(target) * d;
      return stoppedAt;
    }

    static string Answer(string cmd)
    {
      string arg = cmd.Length > 2 ? cmd.Substring(2) : "";
      switch (cmd.Length >= 2 ? cmd.Substring(0, 2) : cmd)
      {
        case "MV":
          return "MV=049A";
        case "VE":
          double.TryParse(arg.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out speed);
          return null;
        case "FL":
          long steps;
          if (!long.TryParse(arg, out steps) || speed <= 0)
            return null;
          target = steps;
          moveSpeed = speed * stepsPerRev;
          stoppedAt = 0;
          moving = steps != 0;
          clock.Restart();
          return null;
        case "ST":
          Done();
          moving = false;
          return null;
        case "RS":
          Done();
          return moving ? "RS=M" : "RS=R";
        case "ID":
          return "ID=" + Done();
      }
      return null;
    }

    static void Main(string[] args)
    {
      Stream input = Console.OpenStandardInput();
      Stream output = Console.OpenStandardOutput();
      StringBuilder line = new StringBuilder();
      int b;
      while ((b = input.ReadByte()) >= 0)
      {
        if (b != '\r')
        {
          if (b != '\n')
            line.Append((char)b);
          continue;
        }
        string answer = Answer(line.ToString().Trim());
        line.Clear();
        if (answer == null)
          continue;
        byte[] bytes = Encoding.ASCII.GetBytes(answer + "\r");
        output.Write(bytes, 0, bytes.Length);
        output.Flush();
      }
    }
  }
}

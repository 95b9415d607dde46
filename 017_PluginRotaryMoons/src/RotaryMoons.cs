/*
 * Drives a four-motor stepper controller over one serial port and keeps speeds, steps per turn and
 * positions in the application settings. Commands are text ending in a carriage return.
 * Port_DataReceived collects replies and sets comEventHandle on each recognized line, and
 * ConnectCOM and Move wait on that event. Move sends the motion parameters, polls status until
 * done, reads the distance travelled, updates and wraps the position, then saves.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.Collections.Generic;
using System.Globalization;


namespace PluginRotaryMoons
{
  class RotaryMoons
  {
    public static int nMotors
    {
      get { return 4; }
    }

    /// <summary>
    /// This is an auto-reset event, so each Set releases exactly one wait.
    /// </summary>
    EventWaitHandle comEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

    /// <summary>
    /// Returns arr unchanged when it has one entry per motor. Otherwise it returns a new array
    /// filled with val, so null with val 0 gives {0,0,0,0}.
    /// </summary>
    private int[] checkArray(int[] arr, int val)
    {
      if ((arr != null) && (arr.Length == nMotors))
        return arr;
      arr = new int[nMotors];
      for (int i = 0; i < nMotors; i++)
        arr[i] = val;
      return arr;
    }

    public int[] currentSteps
    {
      get 
      {
        Properties.Settings.Default._Rotary_Moons_CurrentSteps = checkArray(Properties.Settings.Default._Rotary_Moons_CurrentSteps, 0);
        return Properties.Settings.Default._Rotary_Moons_CurrentSteps; 
      }
      set { Properties.Settings.Default._Rotary_Moons_CurrentSteps = value; }
    }

    public int[] maxSteps
    {
      get { return new int[nMotors]; }
    }
    public int[] minSteps
    {
      get { return new int[nMotors]; }
    }

    public double maxSpeed
    {
      get { return Properties.Settings.Default.Rotary_Moons_Speed; }
      set { Properties.Settings.Default.Rotary_Moons_Speed = value; }
    }

    public double acceleration
    {
      get { return Properties.Settings.Default.Rotary_Moons_Acceleration; }
      set { Properties.Settings.Default.Rotary_Moons_Acceleration = value; }
    }

    public int[] stepsTurn
    {
      get 
      {
        int[] ret = new int[nMotors];
        if (nMotors > 0)
          ret[0] = Properties.Settings.Default.Rotary_Moons_StepsTurn1;
        if (nMotors > 1)
          ret[1] = Properties.Settings.Default.Rotary_Moons_StepsTurn2;
        if (nMotors > 2)
          ret[2] = Properties.Settings.Default.Rotary_Moons_StepsTurn3;
        if (nMotors > 3)
          ret[3] = Properties.Settings.Default.Rotary_Moons_StepsTurn4;
        return ret; 
      }
      set 
      {
        int[] val = value;
        if (val.Length > 0)
          Properties.Settings.Default.Rotary_Moons_StepsTurn1 = val[0];
        if (val.Length > 1)
          Properties.Settings.Default.Rotary_Moons_StepsTurn2 = val[1];
        if (val.Length > 2)
          Properties.Settings.Default.Rotary_Moons_StepsTurn3 = val[2];
        if (val.Length > 3)
          Properties.Settings.Default.Rotary_Moons_StepsTurn4 = val[3];
      }
    }

    public int timeout
    {
      get { return Properties.Settings.Default.Rotary_Moons_Timeout; }
      set { Properties.Settings.Default.Rotary_Moons_Timeout = value; }
    }

    /// <summary>
    /// Wraps each position into a single turn using the C# remainder, which keeps the sign. With
    /// 1800000 steps per turn, 1800050 becomes 50 and -50 stays -50. Motors with zero steps per
    /// turn are skipped.
    /// </summary>
    public void checkCurrentSteps()
    {
      int[] c = currentSteps;
      int[] sT = stepsTurn;
      for (int i = 0; i < c.Length; i++)
      {
        if (sT[i] != 0)
          c[i] = c[i] % sT[i];
      }
    }

    SerialPort port = new SerialPort();

    private bool write(string str)
    {
      // ConnectCOM() reopens the last port name if the port was closed, so writing also
      // reconnects.
      if (!ConnectCOM())
        return false;
      if (port == null)
        return false;
      port.Write(str);
      return true;
    }

    public void DisconnectCOM()
    {
      if (port.IsOpen)
        port.Close();
    }

    public bool IsConnected()
    {
      return (port.IsOpen || ConnectCOM());
    }
    public bool ConnectCOM()
    {
      return ConnectCOM(port.PortName);
    }
    public bool ConnectCOM(string portName)
    {
      if (string.IsNullOrWhiteSpace(portName))
        return false;

      if ((port.IsOpen) && (port.PortName == portName))
        return true;

      DisconnectCOM();
      // Removing the handler before adding it keeps it attached only once across repeated
      // connects.
      port.DataReceived -= new SerialDataReceivedEventHandler(Port_DataReceived);
      port.DataReceived += new SerialDataReceivedEventHandler(Port_DataReceived);
      port.PortName = portName;
      try
      {
        port.Open();
      }
      catch
      {
        return false;
      }

      // This is the handshake. The port counts as connected only if the handler signals a
      // recognized reply within one second; otherwise it is closed again.
      port.Write("MV\r");
      if (!comEventHandle.WaitOne(1000, false))
      {
        DisconnectCOM();
        return false;
      }

      return true;
    }

    string buffer = "";
    private int currMotor = 1;
    private int stepsDone = 0;
    private bool done = false;

    void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      SerialPort sp = (SerialPort)sender;

      if (!port.IsOpen)
        return;

      bool lineDone;
      List<byte> bytes = new List<byte>();
      lineDone = false;
      while (port.BytesToRead > 0)
        bytes.Add((byte)port.ReadByte());

      for (int i = 0; i < bytes.Count; i++)
      {
        buffer += (char)bytes[i];
        if (bytes[i] == 0x0D)
          lineDone = true;
      }
      if (!lineDone)
        return;

      // A completed line with no known marker is ignored and the buffer is kept, so later bytes
      // are appended to it.
      if ((buffer.IndexOf("049A") == -1) && (buffer.IndexOf("RS=") == -1) && (buffer.IndexOf("ID=") == -1))
        return;

      if (buffer.IndexOf("049A") != -1)
      {
        buffer = "";
        comEventHandle.Set();
        return;
      }

      // Only this exact status reply marks the move as finished. Other status replies fall through
      // to the end, which clears the buffer and signals so that Move polls again.
      if (buffer == "RS=R\r")
      { // Finished!
        buffer = "";
        done = true;
        comEventHandle.Set();
        return;
      }

      if (buffer.IndexOf("ID=") != -1)
      { // Get number of steps
        // Parses the text after "ID=" as the signed distance moved. Integer parsing accepts the
        // trailing carriage return as white space.
        stepsDone = Convert.ToInt32(buffer.Substring(buffer.IndexOf("ID=") + 3));
        buffer = "";
        comEventHandle.Set();
        return;
      }

      if (lineDone)
      {
        buffer = "";
        comEventHandle.Set();
      }
    }
    bool waitDone()
    {
      return comEventHandle.WaitOne(timeout*1000, false);
    }
    bool waitOK()
    {
      return comEventHandle.WaitOne(timeout*1000, false);
    }
    bool waitResponds()
    {
      return comEventHandle.WaitOne(1000, false);
    }

    public void Stop()
    {
      if (!IsConnected())
        return;
      write("STD\r");
    }

    public bool Move(int motor, int steps)
    {
      if (!IsConnected())
        return false;
      // Clears any pending signal so that a stale reply cannot satisfy the waits below.
      comEventHandle.Reset();

      if (steps == 0)
        return true;

      done = false;
      currMotor = motor;
      stepsDone = 0;
      if (!write("AC" + acceleration.ToString(CultureInfo.InvariantCulture) + "\r"))
        return false;
      if (!write("DE" + acceleration.ToString(CultureInfo.InvariantCulture) + "\r"))
        return false;
      if (!write("VE" + maxSpeed.ToString(CultureInfo.InvariantCulture) + "\r"))
        return false;
      // The distance is sent negated, so a request of 100 steps sends FL-100.
      if (!write("FL" + (-1 * steps) + "\r"))
        return false;

      Thread.Sleep(100);

      // Polls status every 100 ms until the handler sets done. A missing reply within one second
      // aborts the move with false.
      while (!done)
      {
        if (!write("RS\r"))
          return false;
        if (!waitResponds())
          return false;
        Thread.Sleep(100);
      }

      if (!write("ID\r"))
        return false;
      if (!waitResponds())
        return false;

      // If the controller reports the full distance (steps 100, ID=-100, sum 0), the requested
      // steps are added. Otherwise the reported value is subtracted, so ID=-40 adds 40.
      if (steps + stepsDone == 0)
        currentSteps[motor-1] += steps;
      else
        currentSteps[motor-1] -= stepsDone;

      checkCurrentSteps();
      Properties.Settings.Default.Save();

      return done;
    }
  }
}

/*
 * Exposes serial-port rotary controllers through the PluginRotary interface. Each controller is
 * keyed by an ID made of the plugin ID, "::" and a port name. GetRotary connects and caches a
 * controller the first time its ID is seen. The other methods look the controller up through
 * GetRotary and forward the call, returning false when no controller answers.
 */
using System.Collections.Generic;
using System.Configuration;

using PluginRotaryInterface;

namespace PluginRotaryMoons
{
  public class PluginRotaryMoons: PluginRotary
  {
    /// <summary>
    /// Holds only controllers that passed the handshake, keyed by full ID. Ports that failed are
    /// not stored, so they are retried on every lookup.
    /// </summary>
    Dictionary<string, RotaryMoons> rotaries = new Dictionary<string, RotaryMoons>();
    public override ApplicationSettingsBase settings
    {
      get { return Properties.Settings.Default; }
    }

    /// <summary>
    /// Connects to every serial port and lists the ports that answered, then closes each of them.
    /// The controller stays cached and reopens its port by name on the next call that needs it.
    /// </summary>
    public override List<string> rotaryIDs
    {
      get
      {
        List<string> ret = new List<string>();
        string[] list = System.IO.Ports.SerialPort.GetPortNames();
        foreach (string v in list)
        {
          string id = pluginID + PluginUtils.tokenizer + v;
          RotaryMoons rot = GetRotary(id);
          if (rot != null)
          {
            ret.Add(id);
            rot.DisconnectCOM();
          }
        }
        return ret;
      }
    }

    private RotaryMoons GetRotary(string ID)
    {
      if (string.IsNullOrWhiteSpace(ID))
        return null;

      // On a miss the controller is connected before it is cached. An ID with no port part, such
      // as "A", yields null.
      if (!rotaries.ContainsKey(ID))
      {
        RotaryMoons rot = new RotaryMoons();
        string devID = PluginUtils.parseDeviceID(ID);
        if (string.IsNullOrWhiteSpace(devID))
          return null;
        if (!rot.ConnectCOM(devID))
          return null;
        rotaries.Add(ID, rot);
      }

      return rotaries[ID];
    }

    public override bool IsConnected(string ID)
    {
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;
      return rot.IsConnected();
    }

    /// <summary>
    /// Reports the fixed motor count for any ID without contacting a device.
    /// </summary>
    public override bool GetNumMotors(string ID, out int motors) 
    {
      motors = RotaryMoons.nMotors;
      return true;
    }

    public override bool GetCurrStep(string ID, int motor, out int step)
    {
      step = 0;
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;

      if ((motor < 1) || (motor > RotaryMoons.nMotors))
        return false;

      step = rot.currentSteps[motor-1];
      return true;
    }

    public override bool GetStepsPerTurn(string ID, int motor, out int steps) 
    {
      steps = 0;
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;

      if ((motor < 1) || (motor > RotaryMoons.nMotors))
        return false;

      steps = rot.stepsTurn[motor-1];
      return true;
    }
    
    public override bool SetStepsPerTurn(string ID, int motor, int steps) 
    {
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;

      if ((motor < 1) || (motor > RotaryMoons.nMotors))
        return false;
      // stepsTurn builds a new array on each read, so the copy is changed and then written back as
      // a whole.
      int[] turns = rot.stepsTurn;
      turns[motor-1] = steps;
      rot.stepsTurn = turns;
      return true;
    }

    public override bool GetMaxSpeed(string ID, int motor, out double speed)
    {
      speed = 0;
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;
      // All motors share one speed, and the motor argument is not used.
      speed = rot.maxSpeed;
      return true;
    }
    public override bool SetMaxSpeed(string ID, int motor, double speed)
    {
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;
      rot.maxSpeed = speed;
      return true;
    }

    public override bool Move(string ID, int motor, int steps)
    {
      RotaryMoons rot = GetRotary(ID);
      if (rot == null)
        return false;
      
      return rot.Move(motor, steps);
    }

    public override void Stop()
    {
      foreach (var pair in rotaries)
      {
        pair.Value.Stop();
      }
    }
  }
}

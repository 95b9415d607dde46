// Stand-in for the scanner host's PluginRotaryInterface library (not in the repo):
// the base class of a rotary table plug-in, with only the members that 017 overrides and uses.
using System.Collections.Generic;
using System.Configuration;

namespace PluginRotaryInterface
{
  public abstract class PluginRotary
  {
    // The plug-in's part of a rotary ID ("pluginID::device").
    public string pluginID
    {
      get { return GetType().Name; }
    }

    public abstract ApplicationSettingsBase settings { get; }
    public abstract List<string> rotaryIDs { get; }
    public abstract bool IsConnected(string ID);
    public abstract bool GetNumMotors(string ID, out int motors);
    public abstract bool GetCurrStep(string ID, int motor, out int step);
    public abstract bool GetStepsPerTurn(string ID, int motor, out int steps);
    public abstract bool SetStepsPerTurn(string ID, int motor, int steps);
    public abstract bool GetMaxSpeed(string ID, int motor, out double speed);
    public abstract bool SetMaxSpeed(string ID, int motor, double speed);
    public abstract bool Move(string ID, int motor, int steps);
    public abstract void Stop();
  }
}

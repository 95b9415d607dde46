/*
 * Splits a plugin ID on "::" into a plugin part and a device part. For example, "A::COM3" gives
 * "A" and "COM3", while "" gives "" and null because the split yields one element.
 */
using System;

namespace PluginRotaryMoons
{
  class PluginUtils
  {
    public const string tokenizer = "::";
    public static string[] tokenizeID(string ID)
    {
      string[] arr = ID.Split(new string[] { PluginUtils.tokenizer }, StringSplitOptions.None);
      return arr;
    }
    
    public static string parsePluginID(string ID)
    {
      string[] arr = PluginUtils.tokenizeID(ID);
      if (arr.Length < 1)
        return null;
      return arr[0];
    }
    
    public static string parseDeviceID(string ID)
    {
      string[] arr = PluginUtils.tokenizeID(ID);
      if (arr.Length < 2)
        return null;
      return arr[1];
    }
  }
}

/*
 * Exposes two static read-only values: a fixed version string and an empty Gaid.
 */
using UnityEngine;

public class AppSetting
    {
      public static string AppVersion
      {
        get { return "0.0.0"; }
      }
      
      public static string Gaid
      {
          get { return string.Empty; }
      }
    }

/*
 * Category-filtered logging switched by inspector flags. Awake copies the instance's flags into
 * static fields, so the settings of the last instance to wake apply everywhere; until one wakes,
 * all of them are false and nothing is logged. Log does nothing unless showLogsInBuild is set.
 * Show then routes by type name: each known name checks its own flag, with prefixes for
 * unimplemented and other, warning goes to LogWarning, and any other name prints under the unknown
 * flag with the type in the text.
 */
using System;
using UnityEngine;

public class DLog : MonoBehaviour {
  public bool _showLogsInBuild = false;
  static bool showLogsInBuild = false;

  public bool _analytics = false;
  public bool _unimplemented = false;
  public bool _warning = false;
  public bool _other = true;
  public bool _unknown = true;

  public static bool analytics { get; private set; }
  public static bool unimplemented { get; private set; }
  public static bool warning { get; private set; }
  public static bool other { get; private set; }
  public static bool unknown { get; private set; }

  public static DLog instance { get; private set; }

  void Awake() {
    instance = this;
    showLogsInBuild = _showLogsInBuild;
    analytics = _analytics;
    unimplemented = _unimplemented;
    warning = _warning;
    other = _other;
    unknown = _unknown;
  }

  public static void Log(object message) {
    Log(message, "other", null);
  }

  public static void Log(object message, string type) {
    Log(message, type, null);
  }

  public static void Log(object message, string type, UnityEngine.Object context) {
    if(showLogsInBuild) {
      Show(message, type, context);
    }
  }

  static void Show(object message, string type, UnityEngine.Object context) {
    switch(type) {
      case "analytics":
        if(analytics) {
          Debug.Log(message, context);
        }
        break;
      case "unimplemented":
        if(unimplemented) {
          Debug.Log("unimplemented: " + message, context);
        }
        break;
      case "warning":
        if(warning) {
          Debug.LogWarning(message, context);
        }
        break;
      case "other":
        if(other) {
          Debug.Log("other log: " + message, context);
        }
        break;
      default:
        if(unknown) {
          Debug.Log("unknown(" + type + ") log: " + message, context);
        }
        break;
    }
  }
}

// Stand-in for the screen recording plugin (the device's screen recorder service): it only keeps whether it records.
using System;

public class ReplayKitController {
	public static readonly ReplayKitController instance = new ReplayKitController ();
	public static event EventHandler onRecordCanceled;
	public bool isRecording;
	public void StartRecording () { isRecording = true; }
	public void StopRecording () { isRecording = false; }
}

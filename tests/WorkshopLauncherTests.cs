/*
 * Builds a fake app data folder beside the test binaries and runs the launcher's private Main
 * through reflection, checking its exit code: 0 when the app starts, 2 when a required file is
 * missing, 1 when starting fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class WorkshopLauncherTests {
  static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
  static readonly string Data = Path.Combine(BaseDirectory, WorkshopLauncher.DataFolder);
  static readonly string[] Required = {
    "タイトル文字工房 Ver2 体験版.exe",
    Path.Combine("resources", "app.asar"),
    "icudtl.dat",
    "resources.pak",
  };

  /// <summary>
  /// Clears any earlier layout so one case's deleted file can't leak into the next; the first
  /// required file, the executable, then gets the script.
  /// </summary>
  static void LayOut(string runtimeScript) {
    if (Directory.Exists(Data)) {
      Directory.Delete(Data, true);
    }
    Directory.CreateDirectory(Path.Combine(Data, "resources"));
    foreach (var file in Required) {
      File.WriteAllText(Path.Combine(Data, file), "");
    }
    File.WriteAllText(Path.Combine(Data, Required[0]), runtimeScript);
  }

  // A timer closes the modal dialog that Main shows.
  static int RunMain() {
    using (var timer = new Timer { Interval = 300 }) {
      timer.Tick += (sender, e) => Application.OpenForms[0].Close();
      timer.Start();
      var main = typeof(WorkshopLauncher).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
      return (int)main.Invoke(null, null);
    }
  }

  [Fact]
  public void StartsTheAppInItsFolder() {
    LayOut("#!/bin/sh\ntouch started\n");
    Process.Start("chmod", "+x \"" + Path.Combine(Data, Required[0]) + "\"").WaitForExit();
    Assert.Equal(0, RunMain());
    var started = Path.Combine(Data, "started");
    // Polls for about five seconds, 50 tries at 100 ms; the file appearing in Data shows the
    // script ran in that folder.
    for (var i = 0; i < 50 && !File.Exists(started); i++) {
      System.Threading.Thread.Sleep(100);
    }
    Assert.True(File.Exists(started));
  }

  [Fact]
  public void AsksToUnpackWhenARequiredFileIsMissing() {
    foreach (var file in Required) {
      LayOut("");
      File.Delete(Path.Combine(Data, file));
      Assert.NotNull(WorkshopLauncher.MissingDataMessage(BaseDirectory));
      Assert.Equal(2, RunMain());
    }
  }

  [Fact]
  public void ShowsTheErrorWhenTheAppCannotStart() {
    // Without the chmod step the script isn't executable.
    LayOut("#!/bin/sh\n");
    Assert.Equal(1, RunMain());
  }
}

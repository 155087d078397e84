/*
 * Starts a bundled app kept in a data folder beside this launcher. It first checks that the app's
 * executable and three runtime files exist. If any is missing, it shows an information box and
 * returns exit code 2. Otherwise it starts the app without waiting and returns 0. Any exception
 * shows an error box and returns 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class WorkshopLauncher {
  internal const string ProductName = "タイトル文字工房 Ver2 体験版";
  internal const string DataFolder = "アプリデータ";
  internal const string PlatformMessage =
    "Windows 10/11 の64ビットPCでご利用ください。";

  internal static string RuntimePath(string baseDirectory) {
    return Path.GetFullPath(
      Path.Combine(baseDirectory, DataFolder, "タイトル文字工房 Ver2 体験版.exe")
    );
  }

  /// <summary>
  /// Returns null when every required file exists, and otherwise the same guidance text as soon as
  /// the first missing file is found, so callers need only test for null.
  /// </summary>
  internal static string MissingDataMessage(string baseDirectory) {
    var runtime = RuntimePath(baseDirectory);
    var dataDirectory = Path.GetDirectoryName(runtime);
    string[] required = {
      runtime,
      Path.Combine(dataDirectory, "resources", "app.asar"),
      Path.Combine(dataDirectory, "icudtl.dat"),
      Path.Combine(dataDirectory, "resources.pak"),
    };

    foreach (var path in required) {
      if (!File.Exists(path)) {
        return "起動に必要な「アプリデータ」が見つからないか、一部のファイルが不足しています。" +
          "\n\nZIPを「すべて展開」してから、この実行ファイルを開いてください。" +
          "\n「" + ProductName + ".exe」「はじめに.txt」「アプリデータ」を、同じフォルダーに置いてください。" +
          "\n\n実行ファイルだけを移動せず、フォルダーごと保管してください。";
      }
    }

    return null;
  }

  [STAThread]
  static int Main() {
    Application.EnableVisualStyles();
    try {
      var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
      var missingDataMessage = MissingDataMessage(baseDirectory);
      if (missingDataMessage != null) {
        MessageBox.Show(
          missingDataMessage,
          ProductName,
          MessageBoxButtons.OK,
          MessageBoxIcon.Information);
        return 2;
      }

      var runtime = RuntimePath(baseDirectory);
      var psi = new ProcessStartInfo();
      psi.FileName = runtime;
      // Runs the app with the data folder as its working directory rather than the launcher's.
      psi.WorkingDirectory = Path.GetDirectoryName(runtime);
      psi.UseShellExecute = false;
      psi.CreateNoWindow = true;
      // The using block only disposes the Process handle. Nothing waits for the app, so it keeps
      // running after Main returns 0.
      using (var app = Process.Start(psi)) {
        if (app == null) {
          throw new InvalidOperationException("アプリを開始できませんでした。");
        }
      }
      return 0;
    } catch (Exception error) {
      MessageBox.Show(
        "アプリを起動できませんでした。" +
        "\n\nフォルダー一式を展開し直して、もう一度お試しください。" +
        "\n" + PlatformMessage +
        "\n\n詳細：" + error.Message,
        ProductName,
        MessageBoxButtons.OK,
        MessageBoxIcon.Error);
      return 1;
    }
  }
}

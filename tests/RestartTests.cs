/*
 * Runs Example.dll twice as its own dotnet process on one new data folder, writing commands to its
 * standard input and reading its output. The first run signs in and switches to English. The
 * second shows the navigation panel before and after ExitClick. Its output must still hold the
 * member's name, an English label and the selected language, and it must end with Quit.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class RestartTests
{
    /// <summary>Starts the example as a user does, in its own process, feeding it the commands.</summary>
    static string StartExample(string dataPath, string input)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        // Both runs get the same folder, so whatever the first saves is there for the second. The
        // child process inherits the rest of this process's environment, including the service
        // address.
        start.Environment["PERSISTENT_DATA_PATH"] = dataPath;
        using (var process = Process.Start(start))
        {
            process.StandardInput.Write(input);
            // Closing input ends the command stream. Output is read to the end before waiting, so
            // that a full pipe cannot block the child.
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000));
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    [Fact]
    public void SignInAndLanguageSurviveARestartAndExitEndsTheApp()
    {
        // Starts the service that the example processes reach.
        Session.Begin();
        string dataPath = Path.Combine(Path.GetTempPath(), "members-restart-" + Guid.NewGuid().ToString("N")) + "/";
        StartExample(dataPath, string.Join("\n",
            "call Canvas/Main Transition LoginScreen",
            "type Canvas/Main/LoginScreen/Username member1",
            "type Canvas/Main/LoginScreen/Password 123456",
            "call Canvas/Main/LoginScreen LoginButtonClick",
            "call Canvas/Nav ChangeLanguageClick en",
            "quit\n"));

        string second = StartExample(dataPath, "show Canvas/Nav\ncall Canvas/Nav ExitClick\nshow Canvas/Nav\n");

        Assert.Contains("Name: \"Minh\"", second);
        Assert.Contains("Label: \"DEAL\"", second);
        Assert.Contains("English: (o)", second);
        Assert.EndsWith("| Quit", second.TrimEnd());
    }
}

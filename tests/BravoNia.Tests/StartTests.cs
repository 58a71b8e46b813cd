/*
 * Checks that App.xaml's StartupUri points at a view under src that exists and declares
 * BravoNia.Window.MainWindow.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace BravoNia.Tests;

public class StartTests
{
    [Fact]
    public void StartupUriNamesTheMainWindowViewThatTheBuildHolds()
    {
        string app = ProjectFiles.Read("App.xaml");
        string uri = Regex.Match(app, "StartupUri=\"([^\"]+)\"").Groups[1].Value;
        string view = Path.Combine(ProjectFiles.Src, uri);

        Assert.True(File.Exists(view), uri + " does not exist");
        Assert.Contains("x:Class=\"BravoNia.Window.MainWindow\"", File.ReadAllText(view));
    }
}

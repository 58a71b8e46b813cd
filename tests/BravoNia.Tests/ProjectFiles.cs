using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BravoNia.Tests;

// Reads the program's files from the source tree: no test here loads a WPF type.
internal static class ProjectFiles
{
    public static readonly string Root = FindRoot();

    public static string Src => Path.Combine(Root, "src");

    public static string Read(string relativeToSrc) => File.ReadAllText(Path.Combine(Src, relativeToSrc));

    // The files that the build compiles: every .cs under src less the <Compile Remove> patterns of the project.
    public static string[] CompiledSources()
    {
        string project = Read("BravoNia.csproj");
        var removed = Regex.Matches(project, "<Compile Remove=\"([^\"]+)\"")
            .SelectMany(m => m.Groups[1].Value.Split(';'))
            .ToHashSet();
        return Directory.GetFiles(Src, "*.cs", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(Src, f).Replace('\\', '/'))
            .Where(f => !f.StartsWith("obj/") && !f.StartsWith("bin/"))
            .Where(f => !removed.Contains(f))
            .ToArray();
    }

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "BravoNia.sln")))
        {
            dir = dir.Parent;
        }
        return dir?.FullName ?? throw new DirectoryNotFoundException("BravoNia.sln not found above the test's folder");
    }
}

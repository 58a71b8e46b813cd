/*
 * Checks that the resource keys the program uses are defined: text keys in every language
 * dictionary and style keys in App.xaml. It also checks that each language file the code names
 * exists and is part of the build. Keys are collected with regular expressions over the compiled
 * sources and the views, after STRING_VALUES constants are resolved to their string values.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace BravoNia.Tests;

// The keys that compiled code and the views look up (FindResource, the message helpers, DynamicResource) against the dictionaries that hold them.
public class ResourceTests
{
    /// <summary>
    /// Matches one key argument: a plain or verbatim string literal, captured as lit, or a
    /// STRING_VALUES constant name, captured as const.
    /// </summary>
    private const string Key = @"(?:@?""(?<lit>[^""]*)""|STRING_VALUES\.(?<const>\w+))";

    /// <summary>
    /// A FindResource call counts as a style lookup when it is cast with (Style) or followed by "as
    /// Style": (Style)FindResource("X") gives a style key, and FindResource("X").ToString() gives a
    /// text key.
    /// </summary>
    private static readonly Regex Lookup = new(@"(?<style>\(\s*(?:System\.Windows\.)?Style\s*\)\s*(?:this\.|base\.)?)?FindResource\(\s*" + Key + @"\s*\)(?<as>\s*as\s+Style\b)?");

    // The helpers that show a message from resource keys; [^;{}] keeps a helper's own definition out.
    private static readonly Regex Helper = new(@"\b(?:ShowInformation|ShowMessage|ModifyPromptDisplay|openInfoWindow\?\.Invoke)\s*\((?<args>[^;{}]*?)\)\s*;");

    // Opaque tokens of the RK files: hidden strings, no resource keys.
    private static readonly HashSet<string> Opaque = new()
    {
        "KYdFKtfv2M", "B9oKBurfQ7", "6CS6zdpSt7", "O7SYjR8V4Ixm3EUsvq", "4S4qJIsBKmmcMtBsFXFi", "3z6Yh6mnY0w",
        "GtHAb7t0tvksk3ULP9cLfaYn62T9GVX2nDb1", "bynAvSd5q8nciJIpePp5GFNMWebbXcm06mTIxRkUeKb", "A9yKCCeZNX15NJQ1SV5R1rW7l0hI4NqSqxAdrnN7",
    };

    /// <summary>
    /// The XAML namespace of the x:Key attribute that Keys reads.
    /// </summary>
    private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

    private static string[] Sources() => ProjectFiles.CompiledSources().Select(ProjectFiles.Read).ToArray();

    /// <summary>
    /// Only sources that declare STRING_VALUES are searched, and a constant declared twice keeps
    /// its first value.
    /// </summary>
    private static Dictionary<string, string> Constants(string[] sources) => sources
        .Where(s => s.Contains("class STRING_VALUES"))
        .SelectMany(s => Regex.Matches(s, @"const\s+string\s+(\w+)\s*=\s*""([^""]*)"""))
        .GroupBy(m => m.Groups[1].Value)
        .ToDictionary(g => g.Key, g => g.First().Groups[2].Value);

    /// <summary>
    /// A constant that is not found throws KeyNotFoundException, which fails the test.
    /// </summary>
    private static string Resolve(Match m, Dictionary<string, string> constants) =>
        m.Groups["lit"].Success ? m.Groups["lit"].Value : constants[m.Groups["const"].Value];

    // A literal that is empty or only digits is a flag or plain text ("" and "1"), no key.
    private static bool IsKey(string key) => key.Any(c => !char.IsDigit(c)) && !Opaque.Contains(key);

    private static (HashSet<string> Text, HashSet<string> Styles) CodeKeys()
    {
        string[] sources = Sources();
        var constants = Constants(sources);
        var text = new HashSet<string>();
        var styles = new HashSet<string>();
        foreach (string source in sources)
        {
            foreach (Match m in Lookup.Matches(source))
            {
                (m.Groups["style"].Success || m.Groups["as"].Success ? styles : text).Add(Resolve(m, constants));
            }
            foreach (Match call in Helper.Matches(source))
            {
                // Every key-shaped argument of a helper call counts, so ShowMessage("Tips", "X")
                // adds both Tips and X.
                text.UnionWith(Regex.Matches(call.Groups["args"].Value, Key).Select(m => Resolve(m, constants)));
            }
        }
        // The views look up text by key too ({DynamicResource Key}, or 'Key ' quoted).
        foreach (string view in Directory.GetFiles(ProjectFiles.Src, "*.xaml", SearchOption.AllDirectories).Where(f => !f.Contains("Languages") && !f.Contains("obj")))
        {
            // Both the {DynamicResource Name} and {DynamicResource 'Name'} forms are read.
            text.UnionWith(Regex.Matches(File.ReadAllText(view), @"\{DynamicResource\s+(?:'(?<k>[^']*)'|(?<k>[^}\s]+))\s*\}").Select(m => m.Groups["k"].Value));
        }
        // The filter runs after collection, so keys from lookups, helpers and views are held to
        // the same rule.
        text.RemoveWhere(k => !IsKey(k));
        return (text, styles);
    }

    private static IEnumerable<string> Keys(XDocument xaml, string element) =>
        xaml.Descendants().Where(e => e.Name.LocalName == element).Select(e => (string?)e.Attribute(Xaml + "Key")).OfType<string>();

    [Fact]
    public void EveryTextKeyOfCompiledCodeStandsInEveryLanguageDictionary()
    {
        var dictionaries = Directory.GetFiles(Path.Combine(ProjectFiles.Src, "Languages"), "*.xaml")
            .ToDictionary(f => Path.GetFileName(f), f => Keys(XDocument.Load(f), "String").ToHashSet());
        // The dictionaries' own keys are added, so each language must also hold every key that any
        // other language holds.
        var keys = CodeKeys().Text.Union(dictionaries.Values.SelectMany(k => k)).ToList();

        // An empty Languages folder fails here instead of passing with nothing to check.
        Assert.NotEmpty(dictionaries);
        foreach (var (file, held) in dictionaries)
        {
            Assert.True(keys.All(held.Contains), file + " lacks: " + string.Join(", ", keys.Where(k => !held.Contains(k))));
        }
    }

    [Fact]
    public void EveryStyleKeyOfCompiledCodeStandsInAppXaml()
    {
        // Only the x:Key values of Style elements in App.xaml count.
        var held = Keys(XDocument.Parse(ProjectFiles.Read("App.xaml")), "Style").ToHashSet();

        Assert.All(CodeKeys().Styles, k => Assert.True(held.Contains(k), "App.xaml lacks the style " + k));
    }

    [Fact]
    public void EveryLanguageFileThatTheCodeSwitchesToExistsAndTheBuildHoldsIt()
    {
        string folder = Regex.Match(ProjectFiles.Read("App.xaml.cs"), @"pack://application:,,,/([\w/]+/)""").Groups[1].Value;
        // Names such as zh-CN.xaml or en.xaml count when they follow a quote or a slash and end at
        // a closing quote.
        var names = Sources().Append(ProjectFiles.Read("App.xaml"))
            .SelectMany(s => Regex.Matches(s, @"[""/]([a-z]{2}(?:-[A-Z]{2})?\.xaml)""").Select(m => m.Groups[1].Value))
            .ToHashSet();
        string project = ProjectFiles.Read("BravoNia.csproj");

        Assert.Contains("zh-CN.xaml", names);
        Assert.All(names, n => Assert.True(File.Exists(Path.Combine(ProjectFiles.Src, folder, n)), folder + n + " does not exist"));
        // The project must not turn off default Page items or remove the language files, either of
        // which would leave them out of the build.
        Assert.DoesNotMatch(@"EnableDefaultPageItems>\s*false|Remove=""[^""]*Languages", project);
    }
}

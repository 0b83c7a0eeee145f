// Replacement for the Microsoft.Win32 registry of .NET, whose Registry.LocalMachine is null on
// Linux: only the members the agent service's config classes (007) call. It keeps keys where and
// as Mono's registry does, so the configuration program under Mono (002) and the service share one
// store: $MONO_REGISTRY_PATH (default /etc/mono/registry) + /LocalMachine/<lower-cased key
// path>/values.xml, holding <values><value name="…" type="string|int">…</value></values>.
// Nothing is cached: GetValue reads the file and SetValue writes it at once, so every key open on
// one path sees the same values.
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Win32;

public static class Registry
{
    public static readonly RegistryKey LocalMachine = new(null, true);
}

public enum RegistryValueKind
{
    String = 1,
    DWord = 4,
}

public sealed class RegistryKey : IDisposable
{
    // One writer at a time in this process: a SetValue reads, changes and replaces the file.
    private static readonly object StoreLock = new();

    // Null for LocalMachine itself, whose folder is looked up at each call.
    private readonly string? directory;
    private readonly bool writable;

    internal RegistryKey(string? directory, bool writable)
    {
        this.directory = directory;
        this.writable = writable;
    }

    private string KeyDirectory => directory ?? Path.Combine(
        Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") is { Length: > 0 } root ? root : "/etc/mono/registry",
        "LocalMachine");

    private string ValuesFile => Path.Combine(KeyDirectory, "values.xml");

    /// <summary>
    /// Opens an existing key read-only; null when there is no such key.
    /// </summary>
    public RegistryKey? OpenSubKey(string name) => OpenSubKey(name, false);

    public RegistryKey? OpenSubKey(string name, bool writable)
    {
        var subKeyDirectory = SubKeyDirectory(name);
        return Directory.Exists(subKeyDirectory) ? new RegistryKey(subKeyDirectory, writable) : null;
    }

    /// <summary>
    /// Opens the key writable, creating it first when it is missing.
    /// </summary>
    public RegistryKey CreateSubKey(string name)
    {
        var subKeyDirectory = SubKeyDirectory(name);
        Directory.CreateDirectory(subKeyDirectory);
        return new RegistryKey(subKeyDirectory, true);
    }

    /// <summary>
    /// An int for a DWord value, a string for a string value, null when the value is missing (or of
    /// a kind the service never uses).
    /// </summary>
    public object? GetValue(string name)
    {
        var value = Find(Load(), name);
        return (string?)value?.Attribute("type") switch
        {
            "int" => int.Parse(value!.Value, CultureInfo.InvariantCulture),
            "string" => value!.Value,
            _ => null,
        };
    }

    /// <summary>
    /// An int is stored as a DWord, anything else as its text.
    /// </summary>
    public void SetValue(string name, object value) =>
        SetValue(name, value, value is int ? RegistryValueKind.DWord : RegistryValueKind.String);

    public void SetValue(string name, object value, RegistryValueKind valueKind)
    {
        if (!writable)
        {
            throw new UnauthorizedAccessException("Cannot write to the registry key.");
        }

        var text = valueKind == RegistryValueKind.DWord
            ? Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)
            : Convert.ToString(value, CultureInfo.InvariantCulture);
        lock (StoreLock)
        {
            var values = Load();
            Find(values, name)?.Remove();
            values.Add(new XElement("value",
                new XAttribute("name", name),
                new XAttribute("type", valueKind == RegistryValueKind.DWord ? "int" : "string"),
                text));
            Save(values);
        }
    }

    /// <summary>
    /// SetValue has already written every value; nothing is pending.
    /// </summary>
    public void Flush()
    {
    }

    /// <summary>
    /// Nothing is held open.
    /// </summary>
    public void Close()
    {
    }

    public void Dispose()
    {
    }

    private string SubKeyDirectory(string name) =>
        name.Split('\\', StringSplitOptions.RemoveEmptyEntries)
            .Aggregate(KeyDirectory, (path, part) => Path.Combine(path, part.ToLowerInvariant()));

    private static XElement? Find(XElement values, string name) =>
        values.Elements("value").FirstOrDefault(v => (string?)v.Attribute("name") == name);

    private XElement Load() =>
        File.Exists(ValuesFile) ? XElement.Load(ValuesFile) : new XElement("values");

    /// <summary>
    /// Written beside the file and moved over it, so a reader never sees half a file.
    /// </summary>
    private void Save(XElement values)
    {
        var temporary = $"{ValuesFile}.{Environment.ProcessId}.tmp";
        var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, Encoding = new UTF8Encoding(false) };
        using (var writer = XmlWriter.Create(temporary, settings))
        {
            values.Save(writer);
        }

        File.Move(temporary, ValuesFile, true);
    }
}

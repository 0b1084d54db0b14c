// Stand-in for UnityEngine.Localization (Unity Localization package): locales, string tables from a data file, localized strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject
    {
        public string LocaleName { get; set; }
    }

    /// <summary>A reference to an entry of a string table; its text is formatted with the arguments and global variables.</summary>
    [Serializable]
    public class LocalizedString
    {
        public LocalizedString() { }
        public LocalizedString(string tableReference, string tableEntryReference) { TableReference = tableReference; TableEntryReference = tableEntryReference; }
        public string TableReference { get; set; }
        public string TableEntryReference { get; set; }
        public string GetLocalizedString(params object[] arguments) => LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference, arguments);
    }
}

namespace UnityEngine.Localization.Tables
{
    /// <summary>One string table: entry key to text (English; the only locale).</summary>
    public class StringTable
    {
        public string TableCollectionName { get; internal set; }
        internal readonly Dictionary<string, string> entries = new Dictionary<string, string>();
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    /// <summary>The string tables and the smart-string formatter: {0} arguments and {group.name} persistent variables.</summary>
    public class LocalizedStringDatabase
    {
        internal readonly Dictionary<string, StringTable> tables = new Dictionary<string, StringTable>();
        public SmartFormatter SmartFormatter { get; } = new SmartFormatter();

        internal string Raw(string table, string entry) =>
            table != null && entry != null && tables.TryGetValue(table, out var t) && t.entries.TryGetValue(entry, out var text) ? text
            : $"No translation found for '{entry}' in {table}";

        public string GetLocalizedString(string tableReference, string tableEntryReference, params object[] arguments) =>
            Format(Raw(tableReference, tableEntryReference), arguments);

        static readonly Regex placeholder = new Regex(@"\{([^{}:]+)(?::([^{}]*))?\}");
        /// <summary>
        /// Only {index} and {group.variable} placeholders are handled, each with an optional format
        /// after a colon; one that does not resolve stays in the text as it is. Nested placeholders
        /// and Smart Format's formatters, such as plural, choose or conditional, are not supported
        /// here, unlike Unity's Smart Strings.
        /// </summary>
        internal string Format(string text, object[] arguments) => placeholder.Replace(text, m =>
        {
            string name = m.Groups[1].Value, format = m.Groups[2].Success ? m.Groups[2].Value : null;
            object value = null;
            if (int.TryParse(name, out int i)) { if (arguments == null || i >= arguments.Length) return m.Value; value = arguments[i]; }
            else
            {
                var dot = name.IndexOf('.');
                var source = SmartFormatter.GetSourceExtension<PersistentVariablesSource>();
                if (dot < 0 || !source.groups.TryGetValue(name.Substring(0, dot), out var group) || !group.variables.TryGetValue(name.Substring(dot + 1), out var v)) return m.Value;
                value = v.GetSourceValue();
            }
            return value is IFormattable f && format != null ? f.ToString(format, null) : value?.ToString() ?? "";
        });
    }

    public static class LocalizationSettings
    {
        static Locale selected;
        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider { Locales = { new Locale { name = "English (en)", LocaleName = "English (en)" } } };
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static event Action<Locale> SelectedLocaleChanged;

        /// <summary>The chosen locale (the first by default); a change refreshes every active LocalizeStringEvent.</summary>
        public static Locale SelectedLocale
        {
            get => selected ?? AvailableLocales.Locales[0];
            set
            {
                if (selected == value) return;
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
                LocalizeStringEvent.RefreshActive(_ => true);
            }
        }

        /// <summary>Host: loads string tables from a JSON file of table name -> entry key -> text.</summary>
        public static void LoadTables(string path)
        {
            foreach (var table in JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)))
            {
                if (!StringDatabase.tables.TryGetValue(table.Key, out var t)) StringDatabase.tables[table.Key] = t = new StringTable { TableCollectionName = table.Key };
                foreach (var e in table.Value) t.entries[e.Key] = e.Value;
            }
        }

        /// <summary>Host: loads the persistent variable groups from a JSON file of group -> name -> type (int, float, string, ulong).</summary>
        public static void LoadVariables(string path)
        {
            var source = StringDatabase.SmartFormatter.GetSourceExtension<PersistentVariablesSource>();
            foreach (var group in JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)))
            {
                if (!source.groups.TryGetValue(group.Key, out var g)) source.groups[group.Key] = g = new VariablesGroupAsset { name = group.Key };
                foreach (var v in group.Value)
                {
                    IVariable variable = v.Value switch
                    {
                        "int" => new IntVariable(), "float" => new FloatVariable(), "string" => new StringVariable(), "ulong" => new ULongVariable(),
                        _ => throw new InvalidDataException($"Unknown variable type {v.Value} of {group.Key}.{v.Key}")
                    };
                    ((IVariablePath)variable).Path = group.Key + "." + v.Key;
                    g.variables[v.Key] = variable;
                }
            }
        }
    }
}

// Stand-in for the Localization package's SmartFormat persistent variables (Unity Localization): global variables that strings show.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization.SmartFormat
{
    public class SmartFormatter
    {
        /// <summary>
        /// Only this one source is held, so asking for any other source type gives null here.
        /// </summary>
        readonly List<object> sources = new List<object> { new Extensions.PersistentVariablesSource() };
        public T GetSourceExtension<T>() where T : class => sources.OfType<T>().FirstOrDefault();
    }
}

namespace UnityEngine.Localization.SmartFormat.Extensions
{
    /// <summary>The variable groups ("global", ...) that strings read as {group.name}.</summary>
    public class PersistentVariablesSource
    {
        internal readonly Dictionary<string, VariablesGroupAsset> groups = new Dictionary<string, VariablesGroupAsset>();
        public VariablesGroupAsset this[string name] => groups[name];
    }
}

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariable { object GetSourceValue(); }
    internal interface IVariablePath { string Path { get; set; } }

    public class VariablesGroupAsset : ScriptableObject
    {
        internal readonly Dictionary<string, IVariable> variables = new Dictionary<string, IVariable>();
        public IVariable this[string name] => variables[name];
    }

    /// <summary>A variable's value; a change refreshes the active strings that show it.</summary>
    public class Variable<T> : IVariable, IVariablePath
    {
        T value;
        string IVariablePath.Path { get; set; }
        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                var path = ((IVariablePath)this).Path;
                // The package raises a ValueChanged event that the strings using the variable
                // listen to; this stub instead refreshes the active strings whose text contains
                // "{path}" or "{path:".
                if (path != null) LocalizeStringEvent.RefreshActive(text => text.Contains("{" + path + "}") || text.Contains("{" + path + ":"));
            }
        }
        public object GetSourceValue() => value;
    }

    public class IntVariable : Variable<int> { }
    public class FloatVariable : Variable<float> { }
    public class StringVariable : Variable<string> { }
    public class ULongVariable : Variable<ulong> { }
}

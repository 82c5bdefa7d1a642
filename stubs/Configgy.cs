// Stand-in for the Configgy settings library: the static fields that carry [Configgable] become the plugin's
// settings page, and the value elements are saved to a plain text file under BepInEx/config/ in the current
// folder and read back when the page is built.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace Configgy
{
    /// <summary>
    /// Build reads every static field of the calling assembly's types that have no open generic
    /// parameters. Each element with non-null Text gets the text saved under
    /// "DeclaringType.FieldName", is tied to this builder and joins its save list. Those with
    /// [Configgable] also get a label row and join Page, ordered by OrderInList, and the builder
    /// joins Built. Each SetValue rewrites the whole file with the current text of every saved
    /// element. Text passed to Show before Build is kept and put on the label when the label is
    /// made.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ConfiggableAttribute : Attribute
    {
        public string DisplayName;
        public int OrderInList;

        public ConfiggableAttribute(string path = "", string displayName = null, int orderInList = 0, string description = null)
        {
            DisplayName = displayName;
            OrderInList = orderInList;
        }
    }

    public class ConfigBuilder
    {
        public static readonly List<ConfigBuilder> Built = new List<ConfigBuilder>();
        public List<ConfigElement> Page { get; private set; }
        readonly string file;
        readonly List<KeyValuePair<string, ConfigElement>> saved = new List<KeyValuePair<string, ConfigElement>>();

        public ConfigBuilder(string guid, string name) => file = Path.Combine("BepInEx", "config", guid + ".cfg");

        /// <summary>
        /// The calling assembly's static [Configgable] fields become the page, and every value element
        /// among its static fields gets its saved value back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Build()
        {
            var values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            var page = new List<ConfigElement>();
            foreach (var field in Assembly.GetCallingAssembly().GetTypes().Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (!(field.GetValue(null) is ConfigElement element)) continue;
                var key = field.DeclaringType.Name + "." + field.Name;
                if (element.Text != null)
                {
                    if (values.TryGetValue(key, out var text)) element.Text = text;
                    element.builder = this;
                    saved.Add(new KeyValuePair<string, ConfigElement>(key, element));
                }
                var attribute = field.GetCustomAttribute<ConfiggableAttribute>();
                if (attribute != null)
                {
                    element.Build(attribute);
                    page.Add(element);
                }
            }
            Page = page.OrderBy(e => e.Descriptor.OrderInList).ToList();
            Built.Add(this);
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, saved.Select(s => s.Key + "=" + s.Value.Text));
        }
    }

    public abstract class ConfigElement
    {
        public ConfiggableAttribute Descriptor { get; private set; }
        internal ConfigBuilder builder;
        // The row's text on the page; null before the page is built.
        protected TextMeshProUGUI label;
        string shown;

        public string Shown => label.text;

        /// <summary>
        /// The value as saved and as typed; null for an element that holds none.
        /// </summary>
        public virtual string Text { get => null; set { } }

        internal virtual void Build(ConfiggableAttribute descriptor)
        {
            Descriptor = descriptor;
            var row = new GameObject(descriptor.DisplayName, new RectTransform());
            label = row.AddComponent<TextMeshProUGUI>();
            label.text = shown;
            BuildElementCore(descriptor, (RectTransform)row.transform);
        }

        protected void Show(string text)
        {
            shown = text;
            if (label) label.text = text;
        }

        protected abstract void BuildElementCore(ConfiggableAttribute attribute, RectTransform rect);
    }

    public abstract class ConfigValueElement<T> : ConfigElement
    {
        public T Value { get; private set; }

        public ConfigValueElement(T defaultValue) => Value = defaultValue;

        /// <summary>
        /// The value is saved at once.
        /// </summary>
        public void SetValue(T value)
        {
            Value = value;
            builder?.Save();
            RefreshElementValueCore();
        }

        public override string Text
        {
            get => Convert.ToString(Value, CultureInfo.InvariantCulture);
            set => SetValue((T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
        }

        internal override void Build(ConfiggableAttribute descriptor)
        {
            base.Build(descriptor);
            RefreshElementValueCore();
        }

        protected abstract void RefreshElementValueCore();
    }

    public class ConfigInputField<T> : ConfigValueElement<T>
    {
        public ConfigInputField(T defaultValue) : base(defaultValue) { }

        protected override void BuildElementCore(ConfiggableAttribute attribute, RectTransform rect) { }

        protected override void RefreshElementValueCore() => Show(Text);
    }

    public class ConfiggyPersistent<T> : ConfigValueElement<T>
    {
        public ConfiggyPersistent(T defaultValue) : base(defaultValue) { }

        protected override void BuildElementCore(ConfiggableAttribute attribute, RectTransform rect) { }

        protected override void RefreshElementValueCore() { }
    }

    public class ConfigLabel : ConfigElement
    {
        public ConfigLabel(string text, float height) => Show(text);

        public void SetText(string text) => Show(text);

        public TextMeshProUGUI GetLabel() => label;

        protected override void BuildElementCore(ConfiggableAttribute attribute, RectTransform rect) { }
    }

    public class ConfigButton : ConfigElement
    {
        readonly Action onPress;

        public ConfigButton(Action onPress, string label)
        {
            this.onPress = onPress;
            Show(label);
        }

        public void SetLabel(string label) => Show(label);

        public void Press() => onPress();

        protected override void BuildElementCore(ConfiggableAttribute attribute, RectTransform rect) { }
    }
}

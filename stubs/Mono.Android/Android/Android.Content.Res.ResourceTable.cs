// Stand-in for Android's compiled resources (Android is not available here): the res/ files an APK packs, read from
// the embedded resources of the app's assemblies ("layout/<name>.xml", "values/strings.xml"; the csprojs embed their
// Resources/ folder under those names). An id is found by its value among the loaded assemblies' Resource.<Type>
// fields; the field's name names the file or the string. Layouts are inflated into the stand-in views.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static readonly Dictionary<(Assembly, string), Dictionary<string, int>> _fields = new Dictionary<(Assembly, string), Dictionary<string, int>>();
        static readonly Dictionary<Assembly, Dictionary<string, string>> _strings = new Dictionary<Assembly, Dictionary<string, string>>();
        static readonly Dictionary<string, Type> _viewTypes = new Dictionary<string, Type>();

        /// <summary>The loaded assemblies that carry res/ files.</summary>
        static IEnumerable<Assembly> Packages()
            => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetManifestResourceNames().Any(n => n.StartsWith("layout/") || n.StartsWith("values/")));

        /// <summary>The fields of the assembly's Resource.<paramref name="kind"/> class (Layout, String, Id): name to id.</summary>
        static Dictionary<string, int> Fields(Assembly assembly, string kind)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue((assembly, kind), out var known))
                    return known;
                var fields = new Dictionary<string, int>();
                foreach (var resource in TypesOf(assembly).Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    var nested = resource.GetNestedType(kind, BindingFlags.Public | BindingFlags.NonPublic);
                    if (nested == null)
                        continue;
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        fields[f.Name] = f.IsLiteral ? (int)f.GetRawConstantValue() : (int)f.GetValue(null);
                }
                return _fields[(assembly, kind)] = fields;
            }
        }

        static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Finds the resource of this kind whose id is <paramref name="id"/>: its assembly and name.</summary>
        static (Assembly Assembly, string Name) Find(int id, string kind)
        {
            foreach (var assembly in Packages())
                foreach (var field in Fields(assembly, kind))
                    if (field.Value == id)
                        return (assembly, field.Key);
            throw new Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
        }

        static Dictionary<string, string> StringsOf(Assembly assembly)
        {
            lock (_strings)
            {
                if (_strings.TryGetValue(assembly, out var known))
                    return known;
                var strings = new Dictionary<string, string>();
                using (var stream = assembly.GetManifestResourceStream("values/strings.xml"))
                {
                    if (stream != null)
                        foreach (var s in XDocument.Load(stream).Root.Elements("string"))
                            strings[(string)s.Attribute("name")] = s.Value;
                }
                return _strings[assembly] = strings;
            }
        }

        public static string GetString(int id)
        {
            var (assembly, name) = Find(id, "String");
            return StringsOf(assembly).TryGetValue(name, out var text) ? text : throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        /// <summary>The text a value names: "@string/x" is looked up in the assembly's strings (then any package's); other text is itself.</summary>
        public static string ResolveText(Assembly assembly, string value)
        {
            if (value == null || !value.StartsWith("@string/"))
                return value;
            var name = value.Substring("@string/".Length);
            foreach (var a in new[] { assembly }.Concat(Packages()))
                if (StringsOf(a).TryGetValue(name, out var text))
                    return text;
            throw new Resources.NotFoundException("String resource " + value);
        }

        #region Layouts

        public static View Inflate(Context context, int layoutId, ViewGroup root)
        {
            var (assembly, name) = Find(layoutId, "Layout");
            using (var stream = assembly.GetManifestResourceStream("layout/" + name + ".xml")
                ?? throw new Resources.NotFoundException("Layout file layout/" + name + ".xml is not packed in " + assembly.GetName().Name))
            {
                return Create(context, assembly, XDocument.Load(stream).Root, root);
            }
        }

        /// <summary>Makes the view of an element, with its attributes, layout parameters for its parent, and its children.</summary>
        static View Create(Context context, Assembly assembly, XElement element, ViewGroup parent)
        {
            var type = ViewType(element.Name.LocalName);
            // Android passes the element's attributes to the view's (Context, IAttributeSet)
            // constructor. Here a (Context) constructor is used when there is one, the other
            // constructor gets a null attribute set, and the attributes are applied by setters
            // afterwards.
            var ctor = type.GetConstructor(new[] { typeof(Context) });
            var view = ctor != null
                ? (View)ctor.Invoke(new object[] { context })
                : (View)type.GetConstructor(new[] { typeof(Context), typeof(Util.IAttributeSet) }).Invoke(new object[] { context, null });
            var density = context.Resources.DisplayMetrics.Density;
            string Attr(string local) => (string)element.Attribute(AndroidNs + local);

            // Only the attributes handled below take effect; any other attribute in the layout is
            // ignored here, where Android would apply it, and background accepts only colours, not
            // drawables.
            if (Attr("id") is string id)
            {
                var idName = id.Substring(id.IndexOf('/') + 1);
                view.Id = Fields(assembly, "Id").TryGetValue(idName, out var value) ? value : throw new Resources.NotFoundException("No Resource.Id." + idName + " in " + assembly.GetName().Name);
            }
            if (Attr("clickable") is string clickable)
                view.Clickable = clickable == "true";
            if (Attr("orientation") is string orientation && view is LinearLayout linear)
                linear.Orientation = orientation == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
            if (Attr("gravity") is string gravity)
            {
                if (view is LinearLayout l)
                    l.Gravity = Gravity(gravity);
                else if (view is TextView tv)
                    tv.Gravity = Gravity(gravity);
            }
            if (view is TextView text)
            {
                if (Attr("text") is string t)
                    text.Text = ResolveText(assembly, t);
                if (Attr("textColor") is string color)
                    text.SetTextColor(ColorOf(color));
            }
            if (Attr("background") is string background)
                view.SetBackgroundColor(ColorOf(background));

            // Here the side-specific padding wins over paddingHorizontal/Vertical and over
            // padding, whereas Android lets padding override the other padding attributes. Start
            // and end map straight to left and right.
            int Side(string side, string axis, int current)
                => Attr("padding" + side) is string s ? Dimension(s, density)
                 : Attr("padding" + axis) is string a ? Dimension(a, density)
                 : Attr("padding") is string all ? Dimension(all, density) : current;
            view.SetPadding(Side(Attr("paddingStart") != null ? "Start" : "Left", "Horizontal", view.PaddingLeft), Side("Top", "Vertical", view.PaddingTop),
                Side(Attr("paddingEnd") != null ? "End" : "Right", "Horizontal", view.PaddingRight), Side("Bottom", "Vertical", view.PaddingBottom));

            // Layout parameters are made for the parent the view goes in (a root given to Inflate counts as one).
            if (parent != null)
            {
                // A missing layout_width or layout_height becomes wrap_content here; Android's
                // inflater throws instead.
                var width = Dimension(Attr("layout_width") ?? "wrap_content", density);
                var height = Dimension(Attr("layout_height") ?? "wrap_content", density);
                var layoutGravity = Attr("layout_gravity") is string g ? Gravity(g) : GravityFlags.NoGravity;
                ViewGroup.MarginLayoutParams lp = parent is FrameLayout ? new FrameLayout.LayoutParams(width, height, layoutGravity)
                    : parent is LinearLayout ? new LinearLayout.LayoutParams(width, height) { Gravity = layoutGravity }
                    : new ViewGroup.MarginLayoutParams(width, height);
                // As with padding, the side value wins here, while Android gives layout_margin
                // precedence over the edge-specific margins.
                int Margin(string side, string axis)
                    => Attr("layout_margin" + side) is string s ? Dimension(s, density)
                     : Attr("layout_margin" + axis) is string a ? Dimension(a, density)
                     : Attr("layout_margin") is string all ? Dimension(all, density) : 0;
                lp.SetMargins(Margin(Attr("layout_marginStart") != null ? "Start" : "Left", "Horizontal"), Margin("Top", "Vertical"),
                    Margin(Attr("layout_marginEnd") != null ? "End" : "Right", "Horizontal"), Margin("Bottom", "Vertical"));
                view.LayoutParameters = lp;
            }

            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Create(context, assembly, child, group));
            return view;
        }

        /// <summary>
        /// The stand-in view class of a layout tag: a short name is an android.widget or android.view class, a full name
        /// is matched against the [Register] Java name (or the .NET name) of the views in the loaded assemblies.
        /// </summary>
        static Type ViewType(string tag)
        {
            lock (_viewTypes)
            {
                if (_viewTypes.TryGetValue(tag, out var known))
                    return known;
                var platform = typeof(View).Assembly;
                Type type;
                if (tag.IndexOf('.') < 0)
                    type = platform.GetType("Android.Widget." + tag) ?? platform.GetType("Android.Views." + tag);
                else
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => a == platform || a.GetReferencedAssemblies().Any(n => n.Name == platform.GetName().Name))
                        .SelectMany(TypesOf)
                        .FirstOrDefault(t => typeof(View).IsAssignableFrom(t)
                            && (t.GetCustomAttribute<RegisterAttribute>(false)?.Name == tag.Replace('.', '/') || string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase)));
                // An unknown tag throws InvalidOperationException here; Android throws
                // InflateException.
                return _viewTypes[tag] = type ?? throw new InvalidOperationException("Binary XML: error inflating class " + tag);
            }
        }

        /// <summary>match_parent, wrap_content, or a size in dp/dip/px.</summary>
        static int Dimension(string value, float density)
        {
            switch (value)
            {
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
            }
            if (value.EndsWith("px"))
                return int.Parse(value.Substring(0, value.Length - 2), CultureInfo.InvariantCulture);
            // Any suffix other than px and dip is cut as two letters and read as dp. So "14sp"
            // gives 28 at density 2 and is not scaled by the font scale as in Android, and pt, in
            // and mm are likewise read as dp.
            var number = float.Parse(value.Substring(0, value.Length - (value.EndsWith("dip") ? 3 : 2)), CultureInfo.InvariantCulture);
            return (int)(number * density + 0.5f);
        }

        /// <summary>"top|start", "center_horizontal" ... as gravity flags.</summary>
        static GravityFlags Gravity(string value)
        {
            var flags = GravityFlags.NoGravity;
            foreach (var part in value.Split('|'))
                flags |= Enum.Parse<GravityFlags>(string.Concat(part.Trim().Split('_').Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1))));
            return flags;
        }

        /// <summary>"#RGB", "#RRGGBB", "#AARRGGBB" or "@android:color/name".</summary>
        static Color ColorOf(string value)
        {
            if (value.StartsWith("@android:color/"))
            {
                var name = string.Concat(value.Substring("@android:color/".Length).Split('_').Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
                var field = typeof(Android.Resource.Color).GetField(name) ?? throw new Resources.NotFoundException("Color resource " + value);
                return new Color(Resources.ColorOf((int)field.GetRawConstantValue()));
            }
            // A four-digit "#ARGB", which Android accepts, is not expanded here and is read as the
            // hex number itself; app colour references such as "@color/x" are not supported.
            var hex = value.Substring(1);
            if (hex.Length == 3)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "FF" + hex;
            return new Color(unchecked((int)uint.Parse(hex, NumberStyles.HexNumber)));
        }

        #endregion
    }
}

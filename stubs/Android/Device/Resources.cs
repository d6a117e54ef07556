// Part of the Android stand-in's device runtime: what aapt and Android's resource system do for the app. Ids come
// from the app's generated Resource class (names by reflection); strings, string arrays, layouts and menus come from
// the app's Resources folder (values/*.xml, layout/NAME.xml, menu/NAME.xml); layouts become views, including the
// app's own view classes named in the XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidDevice
{
	sealed class ResourceTable
	{
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		readonly Dictionary<int, string> names = new Dictionary<int, string>();
		readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
		readonly Dictionary<string, XElement> files = new Dictionary<string, XElement>();
		readonly string folder;
		int nextId = 0x7f7f0000;

		internal ResourceTable(Assembly app, string folder)
		{
			this.folder = folder;
			var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			PackageName = (resource?.Namespace ?? app.GetName().Name).ToLowerInvariant();
			foreach (var type in new[] { resource, typeof(Android.Resource) }.Where(t => t != null))
				foreach (var kind in type.GetNestedTypes().Where(k => k.Name != "Styleable"))
					foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					{
						var key = kind.Name.ToLowerInvariant() + "/" + field.Name;
						var id = (int)field.GetValue(null);
						names.TryAdd(id, key);
						ids.TryAdd(key, id);
					}
			var values = Path.Combine(folder, "values");
			if (!Directory.Exists(values))
				return;
			foreach (var file in Directory.GetFiles(values, "*.xml"))
				foreach (var element in XDocument.Load(file).Root.Elements())
				{
					var name = ((string)element.Attribute("name"))?.Replace('.', '_');
					if (element.Name.LocalName == "string")
						strings[name] = Unescape(element.Value);
					else if (element.Name.LocalName == "string-array")
						arrays[name] = element.Elements("item").Select(item => Resolve(Unescape(item.Value))).ToArray();
				}
		}

		internal string PackageName { get; }

		/// <summary>The resource's name (phoneNumber for Resource.Id.phoneNumber), or its number in hex.</summary>
		internal string Name(int id) => names.TryGetValue(id, out var key) ? key.Substring(key.IndexOf('/') + 1) : "0x" + id.ToString("x");

		/// <summary>The id of "@+id/name" (a new number when the Resource class has none).</summary>
		internal int Id(string reference)
		{
			var name = reference.Substring(reference.IndexOf('/') + 1);
			var key = (reference.StartsWith("@android:", StringComparison.Ordinal) ? "android:" : "") + "id/" + name;
			if (!ids.TryGetValue(key, out var id))
			{
				ids[key] = id = nextId++;
				names[id] = key;
			}
			return id;
		}

		internal int IdOfName(string name) => ids.TryGetValue("id/" + name, out var id) ? id : 0;

		string Named(int id, string kind)
		{
			if (names.TryGetValue(id, out var key) && key.StartsWith(kind + "/", StringComparison.Ordinal))
				return key.Substring(kind.Length + 1);
			throw new Android.Content.Res.Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
		}

		internal string GetString(int id) => strings.TryGetValue(Named(id, "string"), out var text) ? text
			: throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));

		internal string[] GetStringArray(int id) => arrays.TryGetValue(Named(id, "array"), out var items) ? items
			: throw new Android.Content.Res.Resources.NotFoundException("String array resource ID #0x" + id.ToString("x"));

		internal XElement Layout(int id) => File("layout", Named(id, "layout"));

		internal XElement Menu(int id) => File("menu", Named(id, "menu"));

		XElement File(string kind, string name)
		{
			var key = kind + "/" + name;
			if (!files.TryGetValue(key, out var root))
			{
				var dir = Path.Combine(folder, kind);
				var path = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
				if (path == null)
					throw new Android.Content.Res.Resources.NotFoundException("File res/" + kind + "/" + name + ".xml not found in " + folder);
				files[key] = root = XDocument.Load(path).Root;
			}
			return root;
		}

		/// <summary>An attribute value: @string/name gives the string, anything else stays as written.</summary>
		internal string Resolve(string value)
		{
			if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
				return strings.TryGetValue(value.Substring(8).Replace('.', '_'), out var text) ? text : value;
			return value;
		}

		/// <summary>Android's string rules: quotes keep spaces, else runs of space collapse; backslash escapes.</summary>
		static string Unescape(string raw)
		{
			var text = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < raw.Length; i++)
			{
				var c = raw[i];
				if (c == '"')
					quoted = !quoted;
				else if (c == '\\' && i + 1 < raw.Length)
				{
					var next = raw[++i];
					text.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (text.Length == 0 || text[text.Length - 1] != ' ')
						text.Append(' ');
				}
				else
					text.Append(c);
			}
			return quoted ? text.ToString() : text.ToString().Trim(' ');
		}
	}

	/// <summary>What LayoutInflater does: one view per element, attributes applied, children added in order.</summary>
	static class LayoutBuilder
	{
		static Dictionary<string, Type> viewTypes;

		internal static View Build(Context context, int layoutId) => Create(context, Device.Resources.Layout(layoutId));

		static View Create(Context context, XElement element)
		{
			string Attribute(string name) => (string)element.Attribute(ResourceTable.AndroidNs + name);
			var type = ViewType(element.Name.LocalName) ?? throw new InflateException("Error inflating class " + element.Name.LocalName);
			View view;
			try
			{
				// As Android's inflater does, a view is made by its (Context, IAttributeSet) constructor.
				view = (View)Activator.CreateInstance(type, context, new XmlAttributeSet());
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException("Error inflating class " + element.Name.LocalName + ": " + e.InnerException?.Message);
			}
			Apply(view, Attribute);
			if (view is ViewGroup group)
				foreach (var child in element.Elements())
					group.AddView(Create(context, child));
			if (Attribute("id") != null)
				view.Id = Device.Resources.Id(Attribute("id"));
			var visibility = Attribute("visibility");
			if (visibility != null)
				view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			return view;
		}

		static void Apply(View view, Func<string, string> attribute)
		{
			var resources = Device.Resources;
			if (attribute("clickable") == "true")
				view.Clickable = true;
			if (view is TextView text)
			{
				if (attribute("text") != null)
					text.Text = resources.Resolve(attribute("text"));
				if (attribute("hint") != null)
					text.Hint = resources.Resolve(attribute("hint"));
				if (attribute("imeOptions") is string ime && Enum.TryParse(ime.Replace("action", ""), true, out Android.Views.InputMethods.ImeAction action))
					text.ImeOptions = action;
			}
			if (view is LinearLayout linear && attribute("orientation") == "vertical")
				linear.Orientation = Orientation.Vertical;
			if (view is SeekBar seek && attribute("max") != null)
				seek.Max = int.Parse(attribute("max"));
		}

		/// <summary>The view class an element names: a plain name is Android's widget, a dotted one a full class name.</summary>
		static Type ViewType(string tag)
		{
			if (viewTypes == null)
			{
				viewTypes = new Dictionary<string, Type>();
				foreach (var type in typeof(View).Assembly.GetTypes().Concat(Device.App.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t) && t.IsPublic))
					viewTypes[type.FullName.ToLowerInvariant()] = type;
			}
			var key = tag.ToLowerInvariant();
			return viewTypes.TryGetValue(tag.Contains('.') ? key : "android.widget." + key, out var found) ? found : null;
		}

		internal static void Reset() => viewTypes = null;
	}

	/// <summary>A layout element's attributes, as a view's (Context, IAttributeSet) constructor gets them (the app's
	/// views read none of them; LayoutBuilder applies those Android's views take).</summary>
	sealed class XmlAttributeSet : Java.Lang.Object, Android.Util.IAttributeSet
	{
	}
}

namespace Android.Views
{
	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
	}
}

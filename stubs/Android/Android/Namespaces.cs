// Stand-in for Mono.Android's namespaces that the app imports but takes no type from (Android.Animation,
// Android.Media, Android.Nfc, Android.Webkit, Android.InputMethodServices, Android.Text.Util, Java.Interop): each exists here so the imports resolve.
namespace Android.Animation
{
	static class NamespaceMarker { }
}

namespace Android.Media
{
	static class NamespaceMarker { }
}

namespace Android.Nfc
{
	static class NamespaceMarker { }
}

namespace Android.Webkit
{
	static class NamespaceMarker { }
}

namespace Android.InputMethodServices
{
	static class NamespaceMarker { }
}

namespace Android.Text.Util
{
	static class NamespaceMarker { }
}

namespace Java.Interop
{
	static class NamespaceMarker { }
}

// Stand-in for Mono.Android's Android.Net and Android.Locations (Android is not available here): URIs, and the
// location type. Only the members the code uses.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri", DoNotGenerateAcw = true)]
    public abstract class Uri : Java.Lang.Object, IParcelable
    {
        public abstract string Scheme { get; }
        public abstract string Host { get; }
        public abstract string Path { get; }

        public static Uri Parse(string uriString) => new StringUri(uriString);

        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);

        sealed class StringUri : Uri
        {
            readonly string _text;
            readonly System.Uri _uri;

            public StringUri(string text)
            {
                _text = text;
                System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
            }

            public override string Scheme => _uri?.Scheme;
            public override string Host => _uri?.Host;
            /// <summary>
            /// For text that is not an absolute URI, Android's getPath gives only the part before
            /// any '?' or '#', while this stub gives the whole text.
            /// </summary>
            public override string Path => _uri == null ? _text : System.Uri.UnescapeDataString(_uri.AbsolutePath);
            public override string ToString() => _text;
            public override bool Equals(object obj) => obj is StringUri u && u._text == _text;
            public override int GetHashCode() => _text.GetHashCode();
        }
    }
}

namespace Android.Locations
{
    [Register("android/location/Location", DoNotGenerateAcw = true)]
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

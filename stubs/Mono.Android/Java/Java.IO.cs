// Stand-in for Mono.Android's Java.IO, Java.Nio.Channels and Java.Util (Android is not available here): files and
// streams on the real file system, and the locale. Only the members the code uses.
using System;
using System.Globalization;
using System.IO;
using Android.Runtime;

namespace Java.IO
{
    [Register("java/io/File", DoNotGenerateAcw = true)]
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            // A null path throws ArgumentNullException here, where java.io.File throws
            // NullPointerException.
            Path = pathname ?? throw new ArgumentNullException(nameof(pathname));
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }

        public string Path { get; }
        /// <summary>
        /// GetFullPath also resolves . and .. segments, unlike Java's getAbsolutePath, which only
        /// prefixes the working directory to a relative path.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        /// <summary>
        /// Java's delete reports failure only by returning false; here a file that exists but
        /// cannot be deleted lets the System.IO exception through.
        /// </summary>
        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (Directory.Exists(Path) && Directory.GetFileSystemEntries(Path).Length == 0)
            {
                Directory.Delete(Path);
                return true;
            }
            return false;
        }

        public override string ToString() => Path;
    }

    [Register("java/io/OutputStream", DoNotGenerateAcw = true)]
    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] buffer, int offset, int count);
        public void Write(byte[] buffer) => Write(buffer, 0, buffer.Length);
        public virtual void Flush() { }
        public virtual void Close() => Dispose();
    }

    [Register("java/io/FileOutputStream", DoNotGenerateAcw = true)]
    public class FileOutputStream : OutputStream
    {
        readonly FileStream _stream;

        public FileOutputStream(File file) : this(file.Path, false) { }
        public FileOutputStream(File file, bool append) : this(file.Path, append) { }
        public FileOutputStream(string name) : this(name, false) { }

        public FileOutputStream(string name, bool append)
        {
            try
            {
                _stream = new FileStream(name, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new FileNotFoundException(name + ": " + e.Message);
            }
        }

        public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);
        public override void Flush() => _stream.Flush();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _stream.Dispose();
            base.Dispose(disposing);
        }
    }

    [Register("java/io/InputStream", DoNotGenerateAcw = true)]
    public abstract class InputStream : Java.Lang.Object
    {
        /// <summary>Reads up to count bytes; -1 at the end of the stream.</summary>
        public abstract int Read(byte[] buffer, int offset, int count);
        public int Read(byte[] buffer) => Read(buffer, 0, buffer.Length);
        public virtual void Close() => Dispose();
    }

    [Register("java/io/FileInputStream", DoNotGenerateAcw = true)]
    public class FileInputStream : InputStream
    {
        readonly FileStream _stream;

        public FileInputStream(File file) : this(file.Path) { }

        public FileInputStream(string name)
        {
            try
            {
                _stream = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new FileNotFoundException(name + ": " + e.Message);
            }
            Channel = new Java.Nio.Channels.FileChannel(_stream);
        }

        public Java.Nio.Channels.FileChannel Channel { get; }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0)
                return 0;
            var n = _stream.Read(buffer, offset, count);
            return n == 0 ? -1 : n;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _stream.Dispose();
            base.Dispose(disposing);
        }
    }

    [Register("java/io/IOException", DoNotGenerateAcw = true)]
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    [Register("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.Nio.Channels
{
    [Register("java/nio/channels/FileChannel", DoNotGenerateAcw = true)]
    public class FileChannel : Java.Lang.Object
    {
        readonly FileStream _stream;

        internal FileChannel(FileStream stream)
        {
            _stream = stream;
        }

        public long Size() => _stream.Length;
    }
}

namespace Java.Util
{
    [Register("java/util/Locale", DoNotGenerateAcw = true)]
    public sealed class Locale : Java.Lang.Object
    {
        readonly CultureInfo _culture;

        Locale(CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>The device locale: the process's current culture.</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string Language => _culture.TwoLetterISOLanguageName;
        /// <summary>
        /// Everything after the first hyphen of the culture name is taken, so a script-qualified
        /// name such as zh-Hans-CN gives Hans-CN, whereas Java's getCountry gives only the region.
        /// </summary>
        public string Country => _culture.Name.Contains('-') ? _culture.Name.Substring(_culture.Name.IndexOf('-') + 1) : string.Empty;

        /// <summary>As Java prints it: language_COUNTRY (e.g. de_DE).</summary>
        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}

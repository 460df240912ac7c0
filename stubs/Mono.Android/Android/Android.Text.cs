// Stand-in for Mono.Android's Android.Text (+ .Style) (Android is not available here): char sequences with spans,
// editable text and its change events. Only the members the code uses.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    [Register("android/text/TextPaint", DoNotGenerateAcw = true)]
    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) : base(flags) { }
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
    }

    public interface IEditable : ISpannable
    {
    }

    /// <summary>Text with spans (style objects over ranges).</summary>
    public abstract class SpannableBase : Java.Lang.Object, ISpannable
    {
        protected readonly StringBuilder Chars = new StringBuilder();
        protected readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public int Length() => Chars.Length;
        public override string ToString() => Chars.ToString();
        public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Out-of-range bounds throw System.IndexOutOfRangeException here, where Android throws
            // Java's IndexOutOfBoundsException, which Mono.Android surfaces as
            // Java.Lang.IndexOutOfBoundsException.
            if (start < 0 || end > Chars.Length || start > end)
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + Chars.Length);
            Spans.RemoveAll(s => s.What == what);
            Spans.Add((what, start, end, flags));
        }

        protected void AppendFrom(ICharSequence text)
        {
            var offset = Chars.Length;
            Chars.Append(text?.ToString());
            if (text is SpannableBase other)
            {
                foreach (var s in other.Spans)
                    Spans.Add((s.What, s.Start + offset, s.End + offset, s.Flags));
            }
        }
    }

    [Register("android/text/SpannableString", DoNotGenerateAcw = true)]
    public class SpannableString : SpannableBase
    {
        public SpannableString(string source)
        {
            Chars.Append(source);
        }

        public SpannableString(ICharSequence source)
        {
            AppendFrom(source);
        }
    }

    [Register("android/text/SpannableStringBuilder", DoNotGenerateAcw = true)]
    public class SpannableStringBuilder : SpannableBase, IEditable
    {
        public SpannableStringBuilder() { }

        public SpannableStringBuilder(string text)
        {
            Chars.Append(text);
        }

        public SpannableStringBuilder(ICharSequence text)
        {
            AppendFrom(text);
        }

        public IEditable Append(ICharSequence text)
        {
            AppendFrom(text);
            return this;
        }
    }

    public static class TextUtils
    {
        public enum TruncateAt
        {
            Start = 0,
            Middle = 1,
            End = 2,
            Marquee = 3,
        }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextFlagCapSentences = 16384,
        TextFlagCapWords = 8192,
        TextFlagAutoCorrect = 32768,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}

namespace Android.Text.Style
{
    [Register("android/text/style/AbsoluteSizeSpan", DoNotGenerateAcw = true)]
    public class AbsoluteSizeSpan : Java.Lang.Object
    {
        public AbsoluteSizeSpan(int size) : this(size, false) { }

        public AbsoluteSizeSpan(int size, bool dip)
        {
            Size = size;
            Dip = dip;
        }

        public int Size { get; }
        public bool Dip { get; }
    }

    [Register("android/text/style/ForegroundColorSpan", DoNotGenerateAcw = true)]
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }
    }
}

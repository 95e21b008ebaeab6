// Stand-in for Android.Graphics and Android.Text: bitmaps that know their PNG size, spannable text and text-change arguments.
using System;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal int Width;
        internal int Height;
    }

    public class BitmapFactory
    {
        /// <summary>Reads a PNG's size from its header; bytes that are no PNG give null, as Android does.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Only a PNG header is read and no pixels are decoded; Android's BitmapFactory also
            // decodes JPEG, GIF and WebP, which give null here.
            byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || length < 24)
                return null;
            for (int i = 0; i < png.Length; i++)
                if (data[offset + i] != png[i])
                    return null;
            Func<int, int> big = at => (data[offset + at] << 24) | (data[offset + at + 1] << 16) | (data[offset + at + 2] << 8) | data[offset + at + 3];
            return new Bitmap { Width = big(16), Height = big(20) };
        }
    }
}

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    class Editable : SpannableString, IEditable
    {
        public Editable(string text) : base(text)
        {
        }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; private set; }
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    /// <summary>Text with styling spans; the console screen shows the text only.</summary>
    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string text;

        public SpannableString(string source)
        {
            text = source ?? "";
        }

        public int Length()
        {
            return text.Length;
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // The span is only range-checked, not kept, so no styling reaches the text, unlike
            // Android.
            if (start < 0 || end > text.Length || start > end)
                throw new IndexOutOfRangeException("span " + start + "..." + end + " of length " + text.Length);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Text.Style
{
    public class RelativeSizeSpan : Java.Lang.Object
    {
        public RelativeSizeSpan(float proportionChange)
        {
        }
    }
}

// Stand-in for Xamarin's Java.Lang.Object, ICharSequence and the Android.Runtime attributes the screens use.
using System;

namespace Java.Lang
{
    /// <summary>Base of the bound Java types; an int converts to one, as in Xamarin.</summary>
    public class Object
    {
        object value;

        public static implicit operator Object(int value)
        {
            return new Object { value = value };
        }

        public override string ToString()
        {
            return value != null ? value.ToString() : base.ToString();
        }
    }

    public interface ICharSequence
    {
        int Length();
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

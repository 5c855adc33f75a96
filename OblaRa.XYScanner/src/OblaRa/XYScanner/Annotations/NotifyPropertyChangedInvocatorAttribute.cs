using System;

namespace OblaRa.XYScanner.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged for the property named by its argument. A hint
    /// for code analysis; nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}

/*
 * Declares an attribute marking which OS platform an API supports; because of
 * Conditional("NEVER"), uses of it are dropped at compile time unless a NEVER symbol is defined,
 * and the constructor ignores its argument.
 */
#nullable enable

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace System.Runtime.Versioning
{
    [Conditional ("NEVER")]
    [AttributeUsage (AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Event
        | AttributeTargets.Method | AttributeTargets.Module | AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    internal sealed class SupportedOSPlatformAttribute : Attribute
    {
        public SupportedOSPlatformAttribute (string platformName) { }
    }
}

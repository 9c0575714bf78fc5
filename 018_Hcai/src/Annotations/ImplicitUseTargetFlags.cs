using System;
using System.Diagnostics.CodeAnalysis;

namespace Hcai.Annotations
{

    /// <summary>
    /// Specify what is considered used implicitly when marked
    /// with <see cref="MeansImplicitUseAttribute"/> or <see cref="UsedImplicitlyAttribute"/>
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default is 1 and WithMembers is 1 | 2 = 3; C# allows using members declared further
        /// down.
        /// </summary>
        Default = Itself,
        /// <summary>Entity marked with attribute and all its members considered used</summary>
        WithMembers = Itself | Members,
        /// <summary>Entity marked with attribute considered used</summary>
        Itself = 1,
        /// <summary>Members of entity marked with attribute considered used</summary>
        Members = 2
    }
}

/*
 * Bitwise flags describing collection access; zero means no access.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Hcai.Annotations
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,

        Read = 1,

        ModifyExistingContent = 2,

        /// <summary>
        /// Value 6 includes the ModifyExistingContent bit, so a test for that bit also matches this
        /// value.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }
}

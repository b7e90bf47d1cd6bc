/*
 * Declares an empty marker attribute that can be applied to types and most member kinds, carrying
 * two flags.
 */
namespace ComedyStory.RefitInternalGenerated
{
    using System;

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Struct)]
    internal sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }

        /// <summary>
        /// Both flags are plain public fields that default to false.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}

/*
 * Turns SideBarType values into the caption, icon and menu data used to show sidebars, and finds
 * the lowest set flag of any flags enum. ToMenu walks every named SideBarType member and skips
 * zero and All. For each member set in the given value, it calls ToLocalizedString and ToIcon to
 * build a label, icon and id. GetFirstBit works on any enum type and shares no state with the
 * other methods.
 */
namespace NorvoZo.Web.Server.Process.Sidebars
{
    using System;
    using System.Linq;

    internal static class Extensions
    {
        /// <summary>
        /// Looks up the caption in localized resources by key. A value with no case, such as a
        /// combination of flags, yields a fixed, non-localized text that contains its name.
        /// </summary>
        public static string ToLocalizedString(this SideBarType sideBarType)
        {
            switch (sideBarType)
            {
                case SideBarType.TrackChanges:
                    return ResourceExtensions.ToLocalizedTXString("ID_TRACKEDCHANGES_CAPTION");
                case SideBarType.FieldNavigator:
                    return ResourceExtensions.ToLocalizedTXString("ID_FIELDNAVIGATOR_CAPTION");
                case SideBarType.Comments:
                    return ResourceExtensions.ToLocalizedTXString("ID_COMMENTS_CAPTION");
                default:
                    return $"UNKNOWN SIDEBAR TYPE \"{sideBarType}\"";
            }
        }

        /// <summary>
        /// Each known sidebar maps to its Icon16 image through ToImageDataURL; any other value asks
        /// for an image name that no case uses.
        /// </summary>
        public static string ToIcon(this SideBarType sideBarType)
        {
            switch (sideBarType)
            {
                case SideBarType.TrackChanges:
                    return NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_TrackedChanges", ImageProvider.ImageKind.Icon16);
                case SideBarType.FieldNavigator:
                    return NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_FieldNavigation", ImageProvider.ImageKind.Icon16);
                case SideBarType.Comments:
                    return NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_Comments", ImageProvider.ImageKind.Icon16);
                default:
                    return NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("THIS_IMAGE_DOES_NOT_EXIST", ImageProvider.ImageKind.Icon16);
            }
        }

        public static object[] ToMenu(this SideBarType sideBarTypes)
        {
            // Zero is skipped because HasFlag with zero is always true, and All is skipped so the
            // combined value never gets its own entry. Set members become objects with label, icon
            // and id, and unset members become null.
            var result   = ((SideBarType[])Enum.GetValues(typeof(SideBarType))).Cast<SideBarType>()
                                .Where(s => (int)s != 0 && !(s == SideBarType.All))
                                .SelectNotNull(s => sideBarTypes.HasFlag(s) ? new { label = s.ToLocalizedString(), icon = s.ToIcon(), id = s.ToString() } : null)
                                .ToArray();
            return result;
        }

        /// <summary>
        /// Returns the flag with the lowest nonzero value in the given enum set that is set in <paramref name="flags"/>,
        /// or the default value if none is set.
        /// </summary>
        public static TFlags GetFirstBit<TFlags>(this TFlags flags) 
            where TFlags : Enum 
        {
            // Get and aggregate all possible enum choices for later extraction of the one contained in flags.
            var allSupportedFlags                                           = ((TFlags[])Enum.GetValues(typeof(TFlags))).Cast<TFlags>();
            // OR of every member's value, used to recognise the member that combines them all.
            var nAllSet                                                     = 0;
            foreach (var supportedFlag in allSupportedFlags) nAllSet        = nAllSet | Convert.ToInt32(supportedFlag);
            // Zero and the all-bits member are dropped. Enum.GetValues lists members in ascending
            // value, so the first match below is the lowest one. For members 0, 1, 2, 4 and 7,
            // nAllSet is 7 and the candidates are 1, 2 and 4, so flags 6 returns 2.
            var ascendingPowerOfTwoFlags                                    = from s in allSupportedFlags
                                                                              where Convert.ToInt32(s) != 0 && Convert.ToInt32(s) != nAllSet
                                                                              select s;

            // Return the first nonzero enum, other than the combination of all, that is set in flags.
            foreach (var flag in ascendingPowerOfTwoFlags) if (flags.HasFlag(flag)) return flag;
            // Reached when flags contains none of the candidates, for example when flags is zero.
            return default(TFlags);
        }
    }
}

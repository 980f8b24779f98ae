// The four attribute families on the control's events (LocalizedDescription/LocalizedCategory,
// EventName/CategoryId, ResDescription/ResCategory, TXDescription/TXCategory) name one thing: the
// resource keys of an event's description and category. One attribute pair holds it; the other
// names are aliases of that pair, or subclasses where a name must stand in a namespace (NorvoZo,
// LibManaged) that files also reach through `using Internal;`.
global using EventName = NorvoZo.Internal.LocalizedDescriptionAttribute;
global using CategoryId = NorvoZo.Internal.LocalizedCategoryAttribute;
global using ResDescription = NorvoZo.Internal.LocalizedDescriptionAttribute;
global using ResCategory = NorvoZo.Internal.LocalizedCategoryAttribute;
global using TXDescription = NorvoZo.Internal.LocalizedDescriptionAttribute;
global using TXCategory = NorvoZo.Internal.LocalizedCategoryAttribute;

using System;
using System.ComponentModel;
using System.Resources;

namespace NorvoZo.Internal
{
    /// <summary>
    /// A description read from the control's resources under its key; a key the resources do not
    /// hold is shown as it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        internal static readonly ResourceManager Resources = new ResourceManager(typeof(ObteZo));

        private bool localized;

        public LocalizedDescriptionAttribute(string key) : base(key)
        {
        }

        public override string Description
        {
            get
            {
                if (!localized)
                {
                    localized = true;
                    DescriptionValue = Resources.GetString(DescriptionValue) ?? DescriptionValue;
                }
                return DescriptionValue;
            }
        }
    }

    /// <summary>
    /// A category read from the control's resources under its key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string key) : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return LocalizedDescriptionAttribute.Resources.GetString(value);
        }
    }
}

namespace NorvoZo
{
    public class LocalizedDescriptionAttribute : Internal.LocalizedDescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key) : base(key)
        {
        }
    }

    public class LocalizedCategoryAttribute : Internal.LocalizedCategoryAttribute
    {
        public LocalizedCategoryAttribute(string key) : base(key)
        {
        }
    }
}

/*
 * Wraps one DocumentTarget and forwards its properties and ScrollTo straight to the wrapped
 * object, so every setter changes the live target at once. Serialize flattens the same state into
 * a string-keyed dictionary.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class DocumentTargetAdapter : ObteZoClassAdapter<DocumentTarget>
    {
        /// <summary>
        /// index goes unchanged to the base adapter; callers that omit it get -1.
        /// </summary>
        public DocumentTargetAdapter(DocumentTarget target, int index = -1) :
            base(target, index)
        {
        }

        #region properties

        public bool Deleteable
        {
            get { return m_wrapped.Deleteable; }
            set { m_wrapped.Deleteable = value; }
        }

        public int ID
        {
            get { return m_wrapped.ID; }
            set { m_wrapped.ID = value; }
        }

        public string TargetName
        {
            get { return m_wrapped.TargetName; }
            set { m_wrapped.TargetName = value; }
        }

        public string Name
        {
            get { return m_wrapped.Name; }
            set { m_wrapped.Name = value; }
        }

        public int Number
        {
            get { return m_wrapped.Number; }
        }

        public int Start
        {
            get { return m_wrapped.Start; }
        }

        /// <summary>
        /// The enum is exposed as its int value and has no setter.
        /// </summary>
        public int AutoGenerationType
        {
            get { return (int)m_wrapped.AutoGenerationType; }
        }

        #endregion properties

        public bool ScrollTo()
        {
            return m_wrapped.ScrollTo();
        }

        /// <summary>
        /// Keys are camelCase, and AutoGenerationType is left out of the dictionary.
        /// </summary>
        public override Dictionary<string, object> Serialize()
        {
            return new Dictionary<string, object>
            {
                {"deleteable", Deleteable},
                {"id", ID},
                {"name", Name},
                {"number", Number},
                {"start", Start},
                {"targetName", m_wrapped.TargetName}
            };
        }
    }
}

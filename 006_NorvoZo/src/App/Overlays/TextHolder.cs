/*
 * Holds a single mutable string, set through the constructor or the Text property.
 */
namespace App.Overlays
{
    internal class TextHolder
    {
        private string m_text;

        public TextHolder(string text)
        {
            this.Text = text;
        }

        public string Text
        {
            get { return this.m_text; }
            set
            {
                this.m_text = value;
            }
        }
    }
}

/*
 * Extends PropertyChangedEventArgs so that a change notification also carries the property's old
 * and new values, set once through the internal constructor and read-only elsewhere.
 */
namespace App.Ribbon
{
    class PropertyValueEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
    
		private object newValue;
		private object oldValue;
		
		public virtual object NewValue
        {
			get
            {
				return this.newValue;
			}
			private set
            {
				this.newValue = value;
			}
		}
		
		public virtual object OldValue
        {
			get
            {
				return this.oldValue;
			}
			private set
            {
				this.oldValue = value;
			}
		}
				/// <summary>
				/// The property name goes to the base class; oldValue and newValue are stored
				/// unchanged.
				/// </summary>
				internal PropertyValueEventArgs(string propertyName, object oldValue, object newValue) : 
				base(propertyName)
		{
			this.NewValue = newValue;
			this.OldValue = oldValue;
		}
    }
}
